/*
 * LRunas.c - a plain stand-in for LRunas.dll.
 *
 * This is NOT the real library. It is a small replacement written from the
 * program's own declarations (class DllDebuggerAPI2 in src/LoginWindow.xaml.cs)
 * and its one caller (RunasUser in src/MainWindow.Startup.cs). It offers the
 * three entry points the program imports, and nothing else:
 *
 *   IsUserAdminPrivilege  asks Windows whether this process runs elevated.
 *   RunasUserW            starts a program elevated through the UAC prompt
 *                         (ShellExecuteExW with the verb "runas").
 *   RunasUserA            the same, for ANSI strings.
 *
 * All three are __stdcall and exported without @N decoration (build with
 * -Wl,--kill-at). Every C# bool is marshalled as a 32-bit Win32 BOOL.
 */
#ifndef _WIN32_WINNT
#define _WIN32_WINNT 0x0600 /* TokenElevation needs Vista or later */
#endif
#include <windows.h>
#include <shellapi.h>

#define LRUNAS_API __declspec(dllexport) __stdcall

/* Returned when the call itself is unusable (no program to start). */
#define LRUNAS_ERR_NO_PROGRAM ERROR_INVALID_PARAMETER

/*
 * Starts lpwszCmdLine (the program file) with lpwszParam as its parameters.
 *
 * The program's only caller passes its own exe path as both the command line
 * and the parameters. Handing an exe its own path as an argument means
 * nothing (and the program reads no arguments), so when lpwszParam is empty
 * or equal to lpwszCmdLine no parameters are passed; any other text is passed
 * on unchanged.
 *
 * The relaunched program finds its conf\ and log\ folders through the
 * current directory, so the new process is given this process's current
 * directory explicitly rather than whatever the elevation service picks.
 *
 * The user name and password are not used: ShellExecuteEx cannot take
 * credentials; elevation goes through Windows' own UAC prompt. bRemember
 * and bForceDisplayInterface are not used either (there is no dialog of our
 * own). bAdminPrivilege chooses the verb: TRUE "runas" (elevated), FALSE the
 * default verb (a normal start).
 *
 * Returns 0 when the program was started. Otherwise a Win32 error code:
 * ERROR_INVALID_PARAMETER (87) for a missing command line, or the error
 * ShellExecuteExW left, e.g. ERROR_CANCELLED (1223) when the user declines
 * the UAC prompt or ERROR_FILE_NOT_FOUND (2).
 */
static int run_program(LPCWSTR cmdLine, LPCWSTR param, BOOL admin)
{
    SHELLEXECUTEINFOW sei;
    WCHAR dir[MAX_PATH];
    DWORD dirLen;

    if (cmdLine == NULL || cmdLine[0] == L'\0')
        return LRUNAS_ERR_NO_PROGRAM;

    if (param != NULL && (param[0] == L'\0' || lstrcmpiW(param, cmdLine) == 0))
        param = NULL;

    dirLen = GetCurrentDirectoryW(MAX_PATH, dir);

    ZeroMemory(&sei, sizeof sei);
    sei.cbSize = sizeof sei;
    /* The caller closes its window right after this call returns. */
    sei.fMask = SEE_MASK_NOASYNC;
    sei.lpVerb = admin ? L"runas" : NULL;
    sei.lpFile = cmdLine;
    sei.lpParameters = param;
    sei.lpDirectory = (dirLen > 0 && dirLen < MAX_PATH) ? dir : NULL;
    sei.nShow = SW_SHOWNORMAL;

    if (!ShellExecuteExW(&sei)) {
        DWORD err = GetLastError();
        return err != 0 ? (int)err : ERROR_GEN_FAILURE;
    }
    return 0;
}

/* RunasUserW: CharSet.Unicode, so every string is a UTF-16 wchar_t*. */
int LRUNAS_API RunasUserW(LPCWSTR lpwszUserName, LPCWSTR lpwszUserPsw,
                          LPCWSTR lpwszCmdLine, LPCWSTR lpwszParam,
                          BOOL bAdminPrivilege, BOOL bRemember,
                          BOOL bForceDisplayInterface)
{
    (void)lpwszUserName;
    (void)lpwszUserPsw;
    (void)bRemember;
    (void)bForceDisplayInterface;
    return run_program(lpwszCmdLine, lpwszParam, bAdminPrivilege);
}

/* Widens an ANSI string (system code page) into a heap copy; NULL stays NULL. */
static LPWSTR widen(LPCSTR s)
{
    LPWSTR w;
    int n;

    if (s == NULL)
        return NULL;
    n = MultiByteToWideChar(CP_ACP, 0, s, -1, NULL, 0);
    w = (LPWSTR)HeapAlloc(GetProcessHeap(), 0, (n > 0 ? n : 1) * sizeof(WCHAR));
    if (w != NULL && (n <= 0 || MultiByteToWideChar(CP_ACP, 0, s, -1, w, n) <= 0))
        w[0] = L'\0';
    return w;
}

/*
 * RunasUserA: CharSet.Ansi, so every string is a char* in the system code
 * page. The strings are widened and the call behaves exactly like RunasUserW.
 */
int LRUNAS_API RunasUserA(LPCSTR lpszUserName, LPCSTR lpszUserPsw,
                          LPCSTR lpszCmdLine, LPCSTR lpszParam,
                          BOOL bAdminPrivilege, BOOL bRemember,
                          BOOL bForceDisplayInterface)
{
    LPWSTR cmdLine = widen(lpszCmdLine);
    LPWSTR param = widen(lpszParam);
    int ret;

    (void)lpszUserName;
    (void)lpszUserPsw;
    ret = (lpszCmdLine != NULL && cmdLine == NULL) ? ERROR_NOT_ENOUGH_MEMORY
          : RunasUserW(NULL, NULL, cmdLine, param, bAdminPrivilege, bRemember,
                       bForceDisplayInterface);
    if (cmdLine != NULL)
        HeapFree(GetProcessHeap(), 0, cmdLine);
    if (param != NULL)
        HeapFree(GetProcessHeap(), 0, param);
    return ret;
}

/*
 * IsUserAdminPrivilege: TRUE when this process's token is elevated (it runs
 * with full administrator rights), FALSE when it is not or Windows cannot
 * say.
 */
BOOL LRUNAS_API IsUserAdminPrivilege(void)
{
    HANDLE token = NULL;
    TOKEN_ELEVATION elevation;
    DWORD size = 0;
    BOOL elevated = FALSE;

    if (!OpenProcessToken(GetCurrentProcess(), TOKEN_QUERY, &token))
        return FALSE;
    if (GetTokenInformation(token, TokenElevation, &elevation,
                            sizeof elevation, &size))
        elevated = elevation.TokenIsElevated != 0;
    CloseHandle(token);
    return elevated;
}
