/*
 * GPL32Downloader.c - a plain stand-in for GPL32Downloader.dll, the native
 * library of the USB debugger board, and for the motor-driver chip behind it.
 *
 * This is NOT the real library. It is a small replacement written from the
 * program's own declarations (src/DllDebuggerAPI.cs) and its call sites.
 * It offers exactly the entry points the program imports and keeps the
 * board's and the chip's state in memory, so what the program writes is what
 * it reads back later:
 *
 *   - one board, serial BOARD_SERIAL on hub 1 / port 1, always attached;
 *   - the chip's registers 0x10..0x37 (8 bits each);
 *   - four config registers 0..3; address 0 is the speed command (0..255);
 *   - a 320-bit efuse (one-time programmable: bits are burned, never cleared);
 *   - the chip's 7-bit I2C address (DEFAULT_I2C_ADDR until set).
 *
 * Rules chosen for this stand-in:
 *   - Burning efuse bit b also sets the same bit of register 0x10 + b/8
 *     (efuse byte n stands for register 0x10+n; bytes 38/39 for 0x36/0x37).
 *     A real chip loads its registers from efuse at power-up; doing it at
 *     burn time keeps this simple. Registers can be rewritten afterwards.
 *   - The motor follows the speed command at once: status RUN (4) while the
 *     command is non-zero, IDLE (0) at 0; raw speed = command * 32767 / 255.
 *     No physics and no faults are simulated.
 *   - The I2C address is kept on its own: mode 4 sets it, mode 3 reports it.
 *     Register 0x36 is plain storage and does not change it.
 *   - The status callback hears 0 when Initialize has set the board up and
 *     1 when PlugOutDevice releases it; Uninit forgets the callback.
 *
 * All exports are __stdcall and exported without @N decoration (build with
 * -Wl,--kill-at). Strings are char* (CharSet.Ansi). Every C# bool is a 32-bit
 * Win32 BOOL. One lock guards all state: the program's polling thread and its
 * UI thread call in at the same time.
 */
#ifndef _WIN32_WINNT
#define _WIN32_WINNT 0x0600 /* SRWLOCK needs Vista or later */
#endif
#include <windows.h>
#include <stddef.h>
#include <string.h>

#define GPL_API __declspec(dllexport) __stdcall

/* ---- Types shared with the C# declarations ---------------------------- */

#define MAX_REG_ENTRIES 384

typedef struct {
    unsigned short byRegisterNum;                /* entries in use */
    unsigned int adwRegAdd[MAX_REG_ENTRIES];     /* offset 4 */
    unsigned int adwRegVal[MAX_REG_ENTRIES];
} S_PreReg;

#define STATUS_BUF_SIZE 64

typedef struct {
    unsigned char byStatusBuf[STATUS_BUF_SIZE];
} S_ByteArrayDef;

#define DEV_SN_SIZE 50

typedef struct {
    unsigned short wHubIndex;
    unsigned short wPortIndex;
    char tszDevSN[DEV_SN_SIZE];
} S_DevMapInfo;

typedef void (__stdcall *PFN_GPL32DownloaderCallback)(int i32Status);

/* Compile-time checks of the layout the C# marshaller expects. */
typedef char check_prereg_add[offsetof(S_PreReg, adwRegAdd) == 4 ? 1 : -1];
typedef char check_prereg_val[offsetof(S_PreReg, adwRegVal) == 4 + 4 * MAX_REG_ENTRIES ? 1 : -1];
typedef char check_devmap_sn[offsetof(S_DevMapInfo, tszDevSN) == 4 ? 1 : -1];

/* ---- Constants --------------------------------------------------------- */

#define BOARD_SERIAL   "GPL32-STANDIN-0001"  /* under DEV_SN_SIZE characters */
#define BOARD_HUB      1
#define BOARD_PORT     1

#define CB_BOARD_READY    0     /* callback code: board initialised */
#define CB_BOARD_RELEASED 1     /* callback code: board plugged out */

/* SetOptType spaces; the second byte is always CMD_BYTE. */
#define SPACE_CHIP_REGS 0x13    /* chip registers 0x10..0x37 */
#define SPACE_CONFIG    0x04    /* config registers 0..3, status reads */
#define SPACE_EFUSE     0x05    /* efuse bit array */
#define SPACE_OVERRIDE  0x01    /* only set before mode 2 */
#define CMD_BYTE        0x13

#define REG_FIRST       0x10
#define REG_LAST        0x37
#define CONFIG_REGS     4
#define EFUSE_BITS      ((REG_LAST - REG_FIRST + 1) * 8)    /* 320 */
#define I2C_ADDR_ENTRY  54      /* mode 4: the entry at this address */
#define DEFAULT_I2C_ADDR 0x20

#define MOTOR_IDLE      0
#define MOTOR_RUN       4
#define SPEED_FULL      32767
#define UDC_FIGURE      0x4000  /* fixed bus voltage figure: half scale */

/* Result codes of CmdPassThrough and GetNandID (0 = success). They start at
 * 11 so they cannot be mistaken for the program's own codes 1 and 2. */
#define RC_OK           0
#define RC_BAD_MODE     11      /* mode not 0..4 */
#define RC_BAD_COUNT    12      /* byRegisterNum > 384 */
#define RC_BAD_ADDR     13      /* address outside the selected space */
#define RC_BAD_SPACE    14      /* mode 0/1 with no register, config or efuse space set */
#define RC_BAD_VALUE    15      /* mode 4: address above 0x7F */
#define RC_NO_BUFFER    16      /* NULL struct pointer */
#define RC_BAD_INFO     17      /* GetNandID: info type not 1 or 38 */

/* ---- State (guarded by g_lock) ----------------------------------------- */

static SRWLOCK g_lock = SRWLOCK_INIT;

static int g_deviceCount;                       /* 1 after EnumerateDevices */
static PFN_GPL32DownloaderCallback g_callback;  /* stored by Initialize */

static unsigned char g_optSpace;                /* from SetOptType */

static unsigned char g_regs[REG_LAST + 1];      /* only 0x10..0x37 used */
static unsigned char g_config[CONFIG_REGS];     /* [0] = speed command */
static unsigned char g_efuse[EFUSE_BITS / 8];   /* burned bits = 1 */
static unsigned char g_i2cAddr = DEFAULT_I2C_ADDR;

static void lock(void)   { AcquireSRWLockExclusive(&g_lock); }
static void unlock(void) { ReleaseSRWLockExclusive(&g_lock); }

/* ---- Board: enumeration and selection ---------------------------------- */

/* Stores the status callback and reports CB_BOARD_READY through it.
 * May be called again and again; the file paths are not read. */
BOOL GPL_API DLL_GPL32DownloaderInitialize(LPCSTR lpszIniFile,
                                           LPCSTR lpszConfigFile,
                                           PFN_GPL32DownloaderCallback pfnCallback)
{
    (void)lpszIniFile;
    (void)lpszConfigFile;
    lock();
    g_callback = pfnCallback;
    unlock();
    /* Called outside the lock, so the callback may call back in. */
    if (pfnCallback != NULL)
        pfnCallback(CB_BOARD_READY);
    return TRUE;
}

/* Forgets the callback. Fine without a prior Initialize. */
BOOL GPL_API DLL_GPL32DownloadUninitUSBAgentLib(void)
{
    lock();
    g_callback = NULL;
    unlock();
    return TRUE;
}

/* Finds the one board (works before Initialize). */
BOOL GPL_API DLL_GPL32DownloaderEnumerateDevices(void)
{
    lock();
    g_deviceCount = 1;
    unlock();
    return TRUE;
}

/* Number of boards found by the last EnumerateDevices (0 before it). */
int GPL_API DLL_GPL32DownloaderGetDeviceCount(void)
{
    int count;
    lock();
    count = g_deviceCount;
    unlock();
    return count;
}

/* Whether i32Index names a board found by the last EnumerateDevices. */
static BOOL board_found(int i32Index)
{
    BOOL found;
    lock();
    found = i32Index >= 0 && i32Index < g_deviceCount;
    unlock();
    return found;
}

/* Copies the serial of board i32Index into lpszDevSN (room for 50 chars
 * plus NUL). An index past the count gives an empty string and FALSE. */
BOOL GPL_API DLL_GPL32DownloaderGetDeviceSerial(int i32Index, LPSTR lpszDevSN)
{
    BOOL found;
    if (lpszDevSN == NULL)
        return FALSE;
    found = board_found(i32Index);
    if (found)
        strcpy(lpszDevSN, BOARD_SERIAL);
    else
        lpszDevSN[0] = '\0';
    return found;
}

/* Fills hub, port and serial of board i32Index; FALSE past the count. */
BOOL GPL_API DLL_GPDwnLibGetUSBPortInfoByIdx(int i32Index, S_DevMapInfo *sDevMapInfo)
{
    BOOL found;
    if (sDevMapInfo == NULL)
        return FALSE;
    found = board_found(i32Index);
    memset(sDevMapInfo, 0, sizeof *sDevMapInfo);
    if (!found)
        return FALSE;
    sDevMapInfo->wHubIndex = BOARD_HUB;
    sDevMapInfo->wPortIndex = BOARD_PORT;
    strcpy(sDevMapInfo->tszDevSN, BOARD_SERIAL);   /* rest stays NUL */
    return TRUE;
}

/* Selects the board by serial: TRUE for BOARD_SERIAL, FALSE otherwise.
 * There is only one board, so nothing else changes. */
BOOL GPL_API DLL_GPL32DownloaderSelectDevice(LPCSTR lpszDevSN)
{
    return lpszDevSN != NULL && strcmp(lpszDevSN, BOARD_SERIAL) == 0;
}

/* Releases the board after it was pulled out and reports CB_BOARD_RELEASED
 * to the stored callback, if any. Always succeeds; the hub and port the
 * program passes may be stale, so they are not checked. */
BOOL GPL_API DLL_GPL32DownloadPlugOutDevice(unsigned short wHubIndex,
                                            unsigned short wPortIndex,
                                            LPCSTR lpszDevSN)
{
    PFN_GPL32DownloaderCallback cb;
    (void)wHubIndex;
    (void)wPortIndex;
    (void)lpszDevSN;
    lock();
    cb = g_callback;
    unlock();
    if (cb != NULL)
        cb(CB_BOARD_RELEASED);
    return TRUE;
}

/* ---- Chip: register file, config registers, efuse ---------------------- */

/* Keeps the (space, command) pair for the calls that follow. FALSE for an
 * unknown space or a command byte other than 0x13; as that byte has only
 * one valid value, the space alone is stored. */
BOOL GPL_API DLL_GPLB32SetOptType(unsigned char byOptType, unsigned char byCmdType)
{
    BOOL known = (byOptType == SPACE_CHIP_REGS || byOptType == SPACE_CONFIG ||
                  byOptType == SPACE_EFUSE || byOptType == SPACE_OVERRIDE) &&
                 byCmdType == CMD_BYTE;
    if (!known)
        return FALSE;
    lock();
    g_optSpace = byOptType;
    unlock();
    return TRUE;
}

/* Whether addr is valid in the given space (for reads and writes). */
static BOOL address_ok(unsigned char space, unsigned int addr)
{
    switch (space) {
    case SPACE_CHIP_REGS: return addr >= REG_FIRST && addr <= REG_LAST;
    case SPACE_CONFIG:    return addr < CONFIG_REGS;
    case SPACE_EFUSE:     return addr < EFUSE_BITS;
    default:              return FALSE;
    }
}

/* Whether every entry in use has a valid address in the space. */
static BOOL all_addresses_ok(const S_PreReg *p, unsigned char space)
{
    unsigned int k;
    for (k = 0; k < p->byRegisterNum; k++)
        if (!address_ok(space, p->adwRegAdd[k]))
            return FALSE;
    return TRUE;
}

static BOOL efuse_bit(unsigned int bit)
{
    return (g_efuse[bit / 8] >> (bit % 8)) & 1;
}

/* Burns one efuse bit and sets the same bit of the register it stands for. */
static void efuse_burn(unsigned int bit)
{
    unsigned char mask = (unsigned char)(1u << (bit % 8));
    g_efuse[bit / 8] |= mask;
    g_regs[REG_FIRST + bit / 8] |= mask;
}

/* Mode 0: reads each entry in the selected space into adwRegVal[k].
 * Efuse bits read back as 0xFF when burned, 0 when not. */
static int do_read(S_PreReg *p, unsigned char space)
{
    unsigned int k;
    if (!all_addresses_ok(p, space))
        return RC_BAD_ADDR;
    for (k = 0; k < p->byRegisterNum; k++) {
        unsigned int a = p->adwRegAdd[k];
        if (space == SPACE_CHIP_REGS)
            p->adwRegVal[k] = g_regs[a];
        else if (space == SPACE_CONFIG)
            p->adwRegVal[k] = g_config[a];
        else
            p->adwRegVal[k] = efuse_bit(a) ? 0xFF : 0;
    }
    return RC_OK;
}

/* Mode 1: writes each entry (low byte of the value) in the selected space.
 * In efuse space a non-zero value burns the bit and 0 changes nothing.
 * Nothing is written unless every address is valid. */
static int do_write(const S_PreReg *p, unsigned char space)
{
    unsigned int k;
    if (!all_addresses_ok(p, space))
        return RC_BAD_ADDR;
    for (k = 0; k < p->byRegisterNum; k++) {
        unsigned int a = p->adwRegAdd[k];
        unsigned int v = p->adwRegVal[k];
        if (space == SPACE_CHIP_REGS)
            g_regs[a] = (unsigned char)v;
        else if (space == SPACE_CONFIG)
            g_config[a] = (unsigned char)v;     /* [0] drives the motor */
        else if (v != 0)
            efuse_burn(a);
    }
    return RC_OK;
}

/* Mode 4: sets the chip's 7-bit I2C address from the entry at address 54;
 * other entries (the program adds 55 = 0) are ignored. */
static int do_set_i2c_addr(const S_PreReg *p)
{
    unsigned int k;
    for (k = 0; k < p->byRegisterNum; k++) {
        if (p->adwRegAdd[k] == I2C_ADDR_ENTRY) {
            if (p->adwRegVal[k] > 0x7F)
                return RC_BAD_VALUE;
            g_i2cAddr = (unsigned char)p->adwRegVal[k];
            return RC_OK;
        }
    }
    return RC_BAD_ADDR;
}

/* Runs a command on the chip over entries k < byRegisterNum:
 *   0 read, 1 write (in the space chosen by SetOptType),
 *   2 clear override (accepted, changes nothing),
 *   3 communication status, whatever the space: adwRegVal[1] = 0 (OK),
 *     adwRegVal[0] = the chip's I2C address,
 *   4 set the I2C address.
 * Returns 0 on success or one of the RC_ codes above. */
int GPL_API DLL_GPLB32CmdPassThrough(int i32Mode, S_PreReg *sPreReg)
{
    int rc;
    unsigned char space;

    if (sPreReg == NULL)
        return RC_NO_BUFFER;
    if (sPreReg->byRegisterNum > MAX_REG_ENTRIES)
        return RC_BAD_COUNT;

    lock();
    space = g_optSpace;
    switch (i32Mode) {
    case 0:
    case 1:
        if (space != SPACE_CHIP_REGS && space != SPACE_CONFIG && space != SPACE_EFUSE)
            rc = RC_BAD_SPACE;
        else if (i32Mode == 0)
            rc = do_read(sPreReg, space);
        else
            rc = do_write(sPreReg, space);
        break;
    case 2:
        rc = RC_OK;
        break;
    case 3:
        sPreReg->adwRegVal[0] = g_i2cAddr;
        sPreReg->adwRegVal[1] = 0;      /* communication OK */
        rc = RC_OK;
        break;
    case 4:
        rc = do_set_i2c_addr(sPreReg);
        break;
    default:
        rc = RC_BAD_MODE;
        break;
    }
    unlock();
    return rc;
}

/* ---- Status reads ------------------------------------------------------- */

static void put16(unsigned char *b, unsigned int at, unsigned int v)
{
    b[at] = (unsigned char)(v & 0xFF);
    b[at + 1] = (unsigned char)((v >> 8) & 0xFF);
}

/* Reads a status block into sReadBuf: at most dwLength bytes and never more
 * than the 64-byte buffer. The serial is not checked (there is one board;
 * the program falls back to a made-up name when it has no serial), nor the
 * space chosen by SetOptType (the polling thread sets it only once).
 *   info 1:  byte 0 = motor status, the rest 0.
 *   info 38: little-endian block: byte 0 motor status, byte 1 fault bits
 *            (none), bytes 4-5 raw speed, 6-7 UDC (fixed figure), 10-11 WOUT
 *            (= raw speed); IPD position, UQ, UD, IA/IB/IC max, IA/IB/IC
 *            ARef, Flux, PwmReal, IQ_FDB, IPD I1 and I2 (bytes 8-9, 12-37)
 *            read 0.
 * Returns 0, RC_NO_BUFFER or RC_BAD_INFO. */
int GPL_API DLL_GPLB32DownloaderGetNandID(LPCSTR lpszDevSN, unsigned int dwLength,
                                          S_ByteArrayDef *sReadBuf,
                                          unsigned int dwInfoType)
{
    unsigned char block[STATUS_BUF_SIZE];
    unsigned int command, speed;

    (void)lpszDevSN;
    if (sReadBuf == NULL)
        return RC_NO_BUFFER;
    if (dwInfoType != 1 && dwInfoType != 38)
        return RC_BAD_INFO;

    lock();
    command = g_config[0];
    unlock();

    speed = command * SPEED_FULL / 255;
    memset(block, 0, sizeof block);
    block[0] = command != 0 ? MOTOR_RUN : MOTOR_IDLE;
    if (dwInfoType == 38) {
        block[1] = 0;                   /* fault bits: none */
        put16(block, 4, speed);
        put16(block, 6, UDC_FIGURE);
        put16(block, 10, speed);        /* WOUT follows the command */
    }

    if (dwLength > STATUS_BUF_SIZE)
        dwLength = STATUS_BUF_SIZE;
    memcpy(sReadBuf->byStatusBuf, block, dwLength);
    return RC_OK;
}
