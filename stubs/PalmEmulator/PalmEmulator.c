/* Stand-in for the Palm OS Emulator, the host program that Tools > Palm emulator starts
 * (PDAConstructor.menuItemPalmEmulator_Click: the startup folder followed by the resource
 * Application.PalmEmulatorPath). It emulates no device: it records that it was started, with
 * its arguments, in PalmEmulator.log beside itself, says so on standard output, and exits. */
#include <stdio.h>
#include <string.h>
#include <time.h>

int main(int argc, char **argv)
{
    char logPath[4096];
    const char *slash = strrchr(argv[0], '/');
    size_t folderLength = slash != NULL ? (size_t)(slash - argv[0] + 1) : 0;
    time_t now = time(NULL);
    FILE *log;
    int i;

    if (folderLength + sizeof("PalmEmulator.log") > sizeof(logPath))
        folderLength = 0;
    memcpy(logPath, argv[0], folderLength);
    strcpy(logPath + folderLength, "PalmEmulator.log");

    log = fopen(logPath, "a");
    if (log != NULL)
    {
        fprintf(log, "Palm emulator stand-in started %s", ctime(&now));
        for (i = 1; i < argc; i++)
            fprintf(log, "  argument: %s\n", argv[i]);
        fclose(log);
    }

    printf("Palm emulator stand-in: no Palm device is emulated.\n");
    return 0;
}
