/*
 * Stand-in for user32.dll, the Windows window manager, which does not exist on Linux. The
 * project imports one function from it: GetWindowThreadProcessId, to find the process behind
 * an Excel window and kill it (ExcelKiller). No window belongs to any process here, so the
 * process id written back is always 0 and ExcelKiller finds no Excel process to kill.
 *
 * Mono looks for user32.dll as libuser32.dll.so first; user32.targets builds this file under
 * that name into the output folder of each project that imports it.
 */

unsigned int GetWindowThreadProcessId(void *hWnd, unsigned int *lpdwProcessId)
{
    (void)hWnd;
    if (lpdwProcessId)
        *lpdwProcessId = 0;  /* no owning process */
    return 0;                /* no owning thread either */
}
