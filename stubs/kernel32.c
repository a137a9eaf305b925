/* Stand-in for kernel32's AttachConsole, which Linux lacks. Mono looks kernel32.dll up inside its
 * own process, so stubs/run preloads this library. Under Linux the process already writes to the
 * terminal that started it, so there is nothing to attach and it returns TRUE. */
int AttachConsole(int dwProcessId)
{
    (void)dwProcessId;
    return 1;
}
