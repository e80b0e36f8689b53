/*
 * Stand-in for Windows' kernel32 serial calls, so that CommPort runs under Mono on Linux.
 * It exports the twelve functions CommPort calls, with the signatures CommPort declares, and does
 * their work on a POSIX terminal. CreateFile("\\.\NAME") opens NAME inside the folder named by the
 * environment variable COMPORT_DIR (links named like the ports, e.g. COM1, to terminals or
 * pseudo-terminals); the handle is the file descriptor. Mono finds this library through the
 * dllmap in DORDETEC.Common.dll.config.
 */
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

#define MAXDWORD 0xffffffffu
#define MAX_PORTS 1024

/* Win32 layouts. */
typedef struct
{
    uint32_t DCBlength;
    uint32_t BaudRate;
    uint32_t flags;
    uint16_t wReserved, XonLim, XoffLim;
    uint8_t ByteSize, Parity, StopBits;
    char XonChar, XoffChar, ErrorChar, EofChar, EvtChar;
    uint16_t wReserved1;
} DCB;

typedef struct
{
    uint32_t ReadIntervalTimeout;
    uint32_t ReadTotalTimeoutMultiplier;
    uint32_t ReadTotalTimeoutConstant;
    uint32_t WriteTotalTimeoutMultiplier;
    uint32_t WriteTotalTimeoutConstant;
} COMMTIMEOUTS;

typedef struct
{
    uint32_t flags;
    uint32_t cbInQue;
    uint32_t cbOutQue;
} COMSTAT;

_Static_assert(sizeof(DCB) == 28, "DCB must be 28 bytes");

/* What Windows keeps per open port and a terminal does not: its timeouts and fRtsControl. */
static struct
{
    int open;
    COMMTIMEOUTS timeouts;
    uint32_t rtsControl;
} ports[MAX_PORTS];

static const struct { uint32_t baud; speed_t speed; } speeds[] =
{
    { 110, B110 }, { 300, B300 }, { 600, B600 }, { 1200, B1200 }, { 2400, B2400 },
    { 4800, B4800 }, { 9600, B9600 }, { 19200, B19200 }, { 38400, B38400 },
    { 57600, B57600 }, { 115200, B115200 }, { 230400, B230400 }, { 460800, B460800 },
    { 921600, B921600 }
};

static int IsOpen(int h)
{
    return h >= 0 && h < MAX_PORTS && ports[h].open;
}

static int64_t NowMs(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (int64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

int CreateFile(const char *name, uint32_t access, int shareMode, int security, int disposition,
               int flags, int templateFile)
{
    const char *dir = getenv("COMPORT_DIR");
    char path[4096];
    if (dir == NULL || name == NULL)
        return -1;
    if (strncmp(name, "\\\\.\\", 4) == 0)
        name += 4;
    snprintf(path, sizeof(path), "%s/%s", dir, name);
    int fd = open(path, O_RDWR | O_NOCTTY);
    if (fd < 0)
        return -1;
    /* Share mode 0 is exclusive: a second open of a held port fails, as on Windows. */
    if (fd >= MAX_PORTS || (shareMode == 0 && flock(fd, LOCK_EX | LOCK_NB) != 0))
    {
        close(fd);
        return -1;
    }
    memset(&ports[fd], 0, sizeof(ports[fd]));
    ports[fd].open = 1;
    return fd;
}

int SetupComm(int h, int inQueue, int outQueue)
{
    return IsOpen(h);
}

int PurgeComm(int h, int flags)
{
    if (!IsOpen(h))
        return 0;
    if (flags & 0x0004) /* PURGE_TXCLEAR */
        tcflush(h, TCOFLUSH);
    if (flags & 0x0008) /* PURGE_RXCLEAR */
        tcflush(h, TCIFLUSH);
    return 1;
}

int GetCommTimeouts(int h, COMMTIMEOUTS *timeouts)
{
    if (!IsOpen(h))
        return 0;
    *timeouts = ports[h].timeouts;
    return 1;
}

int SetCommTimeouts(int h, COMMTIMEOUTS *timeouts)
{
    if (!IsOpen(h))
        return 0;
    ports[h].timeouts = *timeouts;
    return 1;
}

int GetCommState(int h, DCB *dcb)
{
    struct termios t;
    if (!IsOpen(h) || tcgetattr(h, &t) != 0)
        return 0;
    memset(dcb, 0, sizeof(*dcb));
    dcb->DCBlength = sizeof(*dcb);
    for (size_t i = 0; i < sizeof(speeds) / sizeof(speeds[0]); i++)
        if (speeds[i].speed == cfgetospeed(&t))
            dcb->BaudRate = speeds[i].baud;
    /* fBinary, fParity, fOutxCtsFlow and fRtsControl. */
    dcb->flags = 1 | ((t.c_iflag & INPCK) ? 1u << 1 : 0) | ((t.c_cflag & CRTSCTS) ? 1u << 2 : 0)
        | ports[h].rtsControl << 12;
    tcflag_t size = t.c_cflag & CSIZE;
    dcb->ByteSize = size == CS5 ? 5 : size == CS6 ? 6 : size == CS7 ? 7 : 8;
    if (t.c_cflag & PARENB)
        dcb->Parity = (t.c_cflag & CMSPAR) ? ((t.c_cflag & PARODD) ? 3 : 4)
            : ((t.c_cflag & PARODD) ? 1 : 2);
    if (t.c_cflag & CSTOPB)
        dcb->StopBits = size == CS5 ? 1 : 2;
    return 1;
}

int SetCommState(int h, DCB *dcb)
{
    static const tcflag_t sizes[] = { CS5, CS6, CS7, CS8 };
    static const tcflag_t parities[] = { 0, PARENB | PARODD, PARENB, PARENB | CMSPAR | PARODD,
                                         PARENB | CMSPAR };
    struct termios t;
    speed_t speed = 0;
    if (!IsOpen(h) || tcgetattr(h, &t) != 0)
        return 0;
    for (size_t i = 0; i < sizeof(speeds) / sizeof(speeds[0]); i++)
        if (speeds[i].baud == dcb->BaudRate)
            speed = speeds[i].speed;
    if (speed == 0 || dcb->ByteSize < 5 || dcb->ByteSize > 8 || dcb->Parity > 4
        || dcb->StopBits > 2)
        return 0;
    uint32_t rtsControl = (dcb->flags >> 12) & 0x3;
    cfmakeraw(&t);
    cfsetspeed(&t, speed);
    t.c_cflag &= ~(CSIZE | PARENB | PARODD | CMSPAR | CSTOPB | CRTSCTS);
    t.c_cflag |= CLOCAL | CREAD | sizes[dcb->ByteSize - 5] | parities[dcb->Parity];
    if (dcb->StopBits != 0)
        t.c_cflag |= CSTOPB;
    if (dcb->flags & (1u << 1))
        t.c_iflag |= INPCK;
    /* fOutxCtsFlow, or fRtsControl 2 (RTS_CONTROL_HANDSHAKE). */
    if ((dcb->flags & (1u << 2)) || rtsControl == 2)
        t.c_cflag |= CRTSCTS;
    /* Reads return at once with what is queued; ReadFile waits by its timeouts. */
    t.c_cc[VMIN] = 0;
    t.c_cc[VTIME] = 0;
    /* tcsetattr fails with EINVAL when the terminal took none of the changes, as a
       pseudo-terminal, which keeps no parity or byte size, does when only those change. */
    if (tcsetattr(h, TCSANOW, &t) != 0 && errno != EINVAL)
        return 0;
    /* A pseudo-terminal has no RTS line, so this fails there and is left at that. */
    int rts = TIOCM_RTS;
    ioctl(h, rtsControl == 0 ? TIOCMBIC : TIOCMBIS, &rts);
    ports[h].rtsControl = rtsControl;
    return 1;
}

int ReadFile(int h, unsigned char *buffer, int toRead, int *bytesRead, void *overlapped)
{
    if (!IsOpen(h))
        return 0;
    COMMTIMEOUTS *to = &ports[h].timeouts;
    int got = 0;
    int ok = 1;
    if (to->ReadIntervalTimeout == MAXDWORD && to->ReadTotalTimeoutMultiplier == 0
        && to->ReadTotalTimeoutConstant == 0)
    {
        /* Returns at once with what is queued. */
        int n = read(h, buffer, toRead);
        *bytesRead = n > 0 ? n : 0;
        return n >= 0;
    }
    uint64_t total = (uint64_t)to->ReadTotalTimeoutMultiplier * toRead
        + to->ReadTotalTimeoutConstant;
    int64_t deadline = NowMs() + (int64_t)total;
    while (got < toRead)
    {
        int64_t wait = -1;
        if (total != 0)
        {
            wait = deadline - NowMs();
            if (wait <= 0)
                break;
        }
        if (got > 0 && to->ReadIntervalTimeout != 0
            && (wait < 0 || wait > to->ReadIntervalTimeout))
            wait = to->ReadIntervalTimeout;
        struct pollfd p = { h, POLLIN, 0 };
        int r = poll(&p, 1, (int)wait);
        if (r < 0 && errno == EINTR)
            continue;
        if (r <= 0)
            break;
        if (!(p.revents & POLLIN))
        {
            /* The line is hung up: nothing will come until the timeout. */
            poll(NULL, 0, (int)wait);
            break;
        }
        int n = read(h, buffer + got, toRead - got);
        if (n < 0 && errno != EINTR && errno != EAGAIN)
        {
            ok = 0;
            break;
        }
        if (n > 0)
            got += n;
    }
    *bytesRead = got;
    return ok;
}

int WriteFile(int h, const unsigned char *buffer, int toWrite, int *written, void *overlapped)
{
    if (!IsOpen(h))
        return 0;
    int done = 0;
    while (done < toWrite)
    {
        int n = write(h, buffer + done, toWrite - done);
        if (n < 0 && errno == EINTR)
            continue;
        if (n <= 0)
            break;
        done += n;
    }
    *written = done;
    return done == toWrite;
}

int CloseHandle(int h)
{
    if (!IsOpen(h))
        return 0;
    ports[h].open = 0;
    return close(h) == 0;
}

int ClearCommError(int h, int *errors, COMSTAT *stat)
{
    int inQueue = 0, outQueue = 0;
    if (!IsOpen(h) || ioctl(h, FIONREAD, &inQueue) != 0)
        return 0;
    ioctl(h, TIOCOUTQ, &outQueue);
    *errors = 0;
    stat->flags = 0;
    stat->cbInQue = inQueue;
    stat->cbOutQue = outQueue;
    return 1;
}

int GetCommModemStatus(int h, uint32_t *modemStat)
{
    int lines;
    if (!IsOpen(h))
        return 0;
    if (ioctl(h, TIOCMGET, &lines) == 0)
    {
        *modemStat = ((lines & TIOCM_CTS) ? 0x10 : 0) | ((lines & TIOCM_DSR) ? 0x20 : 0)
            | ((lines & TIOCM_RI) ? 0x40 : 0) | ((lines & TIOCM_CD) ? 0x80 : 0);
        return 1;
    }
    /* A pseudo-terminal has no modem lines: CTS counts as on while its peer end is open. */
    struct pollfd p = { h, POLLIN, 0 };
    poll(&p, 1, 0);
    *modemStat = (p.revents & POLLHUP) ? 0 : 0x10;
    return 1;
}
