-- Schema of Tasks.mdb (a SQLite file for the Jet replacement in stubs/OleDb).
-- Made with: sqlite3 src/Tasks.mdb < src/Tasks.sql
-- The columns stay in this order: the code reads some of them by index.
CREATE TABLE fangan (id INTEGER PRIMARY KEY AUTOINCREMENT, MingCheng TEXT);
CREATE TABLE tasks (id INTEGER PRIMARY KEY AUTOINCREMENT, Checked INTEGER, Name TEXT, TaskTime TEXT, RunType TEXT, Weekly TEXT, Music TEXT, StopTime TEXT, PlayListMode TEXT, FangAnID INTEGER, YinLiang INTEGER);
CREATE TABLE ShouDongTasks (id INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, Music TEXT, StopTime TEXT, PlayListMode TEXT);
INSERT INTO fangan (id, MingCheng) VALUES (1, '默认播放方案');
