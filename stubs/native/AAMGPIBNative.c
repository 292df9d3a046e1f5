/*
 * Stand-in for the oscilloscope's GPIB library AAMGPIBNative.dll (P/Invoked by 005
 * Beltara/api/gpib/GPIBProxy.cs). It plays the scope at the other end of the bus, a scope without
 * the purchased software options: "HWA:STATUS? <n>" is answered "NOTINSTALLED", never "PER...".
 * A query it does not know gets no reply, so the read ends in a timeout, as on a real bus.
 * Only the entry points the program calls are here.
 */
#include <stdlib.h>
#include <string.h>
#include <ctype.h>

#define CMPL 0x0100
#define END  0x2000
#define TIMO 0x4000
#define ERR  0x8000
#define EABO 6

static int status = CMPL;
static int error = 0;
static char query[256];

void gpibSendIFC(int board, int timeout) { status = CMPL; }

void gpibLock(int bd, int adr, int timo) { }

void gpibUnlock(int bd, int adr, int timo) { }

void gpibClose(void) { query[0] = '\0'; status = CMPL; }

int gpibStatus(void) { return status; }

int gpibError(void) { return error; }

int gpibSend(int bd, int adr, const char *str, int len, int eot, int timo)
{
    int n = len < (int)sizeof(query) - 1 ? len : (int)sizeof(query) - 1;
    memcpy(query, str, n);
    query[n] = '\0';
    while (n > 0 && isspace((unsigned char)query[n - 1]))
        query[--n] = '\0';
    status = CMPL;
    error = 0;
    return len;
}

/* The returned text is freed by the caller's marshaller, so it is always allocated here. */
char *gpibReceive(int bd, int adr, int term, int timo)
{
    const char *reply = NULL;
    if (strncmp(query, "HWA:STATUS? ", 12) == 0 && isdigit((unsigned char)query[12]))
        reply = "NOTINSTALLED";
    query[0] = '\0';
    if (reply == NULL)
    {
        status = TIMO | ERR;
        error = EABO;
        return strdup("");
    }
    status = CMPL | END;
    error = 0;
    return strdup(reply);
}
