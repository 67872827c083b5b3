/* Stand-in for the one kernel32.dll function the program calls, SetThreadExecutionState, which
 * keeps Windows from sleeping. There is no such call here: the library keeps the flags it is
 * given, returns the ones before and writes them to standard error. Built into libkernel32.so
 * beside the .exe and mapped by the dllmap in App.config. */
#include <stdio.h>

static unsigned int gnExecutionState = 0;

unsigned int SetThreadExecutionState(unsigned int esFlags)
{
    unsigned int nPrevious = gnExecutionState;
    gnExecutionState = esFlags;
    fprintf(stderr, "SetThreadExecutionState(0x%08X), was 0x%08X\n", esFlags, nPrevious);
    return nPrevious;
}
