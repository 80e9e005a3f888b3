/* Stands in for Windows' shell32.dll under Mono: Linux has no taskbar ID to set. */
int SetCurrentProcessExplicitAppUserModelID(const void *appID) { return 0; }
