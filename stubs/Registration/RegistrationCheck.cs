// Stand-in for the author's registration check, which is not part of this project. It always
// refuses: no code registers this copy, and the trial limits stay in force.
namespace PlayMusicByTimer
{
    internal static class RegistrationCheck
    {
        public static bool IsValid(string sMachineCode, string sRegistrationCode)
        {
            return false;
        }
    }
}
