/*
 * Stand-in for the native handheld task wizard (sdmakini.dll's CreateHandHeldTask), which makes a
 * scheduled task for handheld devices. No handheld devices are managed here, so the wizard ends as
 * when its user cancels it: no task is made (0), and the task id is 0.
 */
int CreateHandHeldTask(int *taskId, const char *username, const char *password)
{
	(void)username;
	(void)password;
	*taskId = 0;
	return 0;
}
