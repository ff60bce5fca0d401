/* Stand-in for the two kernel32.dll console calls EvnoTec makes before printing its help text
 * (AttachConsole, FreeConsole). A Mono process on Linux already writes to its terminal, so
 * attaching to the parent's console and freeing it again both succeed with nothing to do. */

int AttachConsole(int dwProcessId)
{
    (void)dwProcessId;
    return 1;
}

int FreeConsole(void)
{
    return 1;
}
