/* Stand-in for the handheld's system library coredll.dll: only CreateProcess, which Plotter calls
   to open the help page in the handheld's help viewer, and CloseHandle, which it calls on the
   handles that come back. There is no such viewer here, so CreateProcess reports the program
   and command line it was asked to start on standard output, returns success and hands out no
   handles; CloseHandle has nothing to release and fails as for a null handle. Strings come as
   UTF-16, as CharSet.Unicode marshals them; what is not ASCII shows as '?'. */
#include <stdint.h>
#include <stdio.h>

static void print_utf16(const uint16_t *text)
{
    for (; text != NULL && *text != 0; text++)
        putchar(*text < 0x80 ? *text : '?');
}

int CreateProcess(const uint16_t *image_name, const uint16_t *cmd_line, void *process, void *thread,
                  int inherit_handles, uint32_t create, void *environment, uint16_t *cur_dir,
                  void *start_info, void *proc_info)
{
    print_utf16(image_name);
    putchar(' ');
    print_utf16(cmd_line);
    putchar('\n');
    fflush(stdout);
    return 1;
}

int CloseHandle(void *handle)
{
    return 0;
}
