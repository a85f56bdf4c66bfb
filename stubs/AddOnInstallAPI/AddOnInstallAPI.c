/*
 * Stand-in for the ERP client's AddOnInstallAPI.dll, which the add-on installer calls to report
 * its folder and result. Built by 002_Installer's build into bin/libAddOnInstallAPI.so, found
 * through LD_LIBRARY_PATH. Each call prints its name and arguments, appends the same line to the
 * file named by ADDON_INSTALL_API_LOG (when set), and returns 0.
 * Mono hands a string over as a UTF-8 char * and a bool as a 4-byte int.
 */
#include <stdio.h>
#include <stdlib.h>

static void record(const char *line)
{
    const char *logFile = getenv("ADDON_INSTALL_API_LOG");
    FILE *log;

    printf("%s\n", line);
    fflush(stdout);
    if (logFile == NULL || (log = fopen(logFile, "a")) == NULL)
        return;
    fprintf(log, "%s\n", line);
    fclose(log);
}

static void recordResult(const char *call, const char *info, int success)
{
    char line[4096];
    snprintf(line, sizeof line, "%s(\"%s\", %s)", call, info ? info : "", success ? "true" : "false");
    record(line);
}

int SetAddOnFolder(const char *path)
{
    char line[4096];
    snprintf(line, sizeof line, "SetAddOnFolder(\"%s\")", path ? path : "");
    record(line);
    return 0;
}

int EndInstallEx(const char *info, int installSuccess)
{
    recordResult("EndInstallEx", info, installSuccess);
    return 0;
}

int EndUninstall(const char *info, int uninstallSuccess)
{
    recordResult("EndUninstall", info, uninstallSuccess);
    return 0;
}
