/* Stand-in for the smart card resource manager's winscard.dll: the PC/SC calls VC.SmartCard makes
 * (SCardEstablishContext, SCardReleaseContext, SCardListReadersA, SCardConnectA, SCardStatusA,
 * SCardTransmit, SCardDisconnect). The readers come from the environment, read on every call:
 * HDX_READERS = "Reader Name|ATR hex;Reader Name|" (an empty ATR: no card in that reader).
 * A card in a reader answers command APDUs as a small ISO 7816-4 card holding only the master
 * file 3F00: SELECT by file id (90 00, or 6A 82 for another file) and GET CHALLENGE (random
 * bytes); any other instruction or class gets the status word saying it is not supported.
 * PC/SC LONG results are 32-bit (int); SCARDCONTEXT and SCARDHANDLE are pointer-sized. */
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include <time.h>

#define SCARD_S_SUCCESS              0x00000000
#define SCARD_E_INVALID_HANDLE       0x80100003
#define SCARD_E_INVALID_PARAMETER    0x80100004
#define SCARD_E_INSUFFICIENT_BUFFER  0x80100008
#define SCARD_E_UNKNOWN_READER       0x80100009
#define SCARD_E_NO_SMARTCARD         0x8010000C
#define SCARD_E_NO_READERS_AVAILABLE 0x8010002E
#define SCARD_W_REMOVED_CARD         0x80100069

#define SCARD_PROTOCOL_T0 1
#define SCARD_PROTOCOL_T1 2
#define SCARD_SPECIFIC    6

#define MAX_CARDS 32
#define MAX_NAME  256

/* Connected cards: the reader each one sits in; card handle = slot + 1. */
static struct { char reader[MAX_NAME]; unsigned int protocol; } cards[MAX_CARDS];
static size_t nextContext = 1;
static pthread_mutex_t cardLock = PTHREAD_MUTEX_INITIALIZER;

/* Finds reader `name` in HDX_READERS (or the index-th reader when name is NULL); copies its name
 * and its ATR (hex decoded) out. Returns 1 when found. */
static int find_reader(const char *name, int index, char *nameOut, unsigned char *atr, unsigned int *atrLength)
{
    const char *list = getenv("HDX_READERS");
    int i = 0;

    while (list != NULL && *list != '\0') {
        const char *end = strchr(list, ';'), *bar;
        size_t length;
        if (end == NULL)
            end = list + strlen(list);
        bar = memchr(list, '|', (size_t)(end - list));
        length = (size_t)((bar ? bar : end) - list);

        if (length > 0 && length < MAX_NAME
            && (name ? strlen(name) == length && memcmp(name, list, length) == 0 : i == index)) {
            const char *hex = bar ? bar + 1 : end;
            unsigned int n = 0;
            if (nameOut != NULL) {
                memcpy(nameOut, list, length);
                nameOut[length] = '\0';
            }
            while (hex + 1 < end && n < 36) {
                char pair[3] = { hex[0], hex[1], '\0' };
                if (hex[0] == ' ') {
                    hex++;
                    continue;
                }
                atr[n++] = (unsigned char)strtoul(pair, NULL, 16);
                hex += 2;
            }
            *atrLength = n;
            return 1;
        }
        if (length > 0)
            i++;
        list = *end ? end + 1 : end;
    }
    return 0;
}

int SCardEstablishContext(unsigned int dwScope, const void *pvReserved1, const void *pvReserved2, size_t *phContext)
{
    (void)dwScope; (void)pvReserved1; (void)pvReserved2;
    if (phContext == NULL)
        return (int)SCARD_E_INVALID_PARAMETER;
    pthread_mutex_lock(&cardLock);
    if (nextContext == 1)
        srand((unsigned int)time(NULL));
    *phContext = nextContext++;
    pthread_mutex_unlock(&cardLock);
    return SCARD_S_SUCCESS;
}

int SCardReleaseContext(size_t hContext)
{
    return hContext == 0 ? (int)SCARD_E_INVALID_HANDLE : SCARD_S_SUCCESS;
}

int SCardListReadersA(size_t hContext, const char *mszGroups, char *mszReaders, unsigned int *pcchReaders)
{
    char name[MAX_NAME];
    unsigned char atr[36];
    unsigned int atrLength, needed = 1, at = 0;
    int i;
    (void)mszGroups;

    if (hContext == 0)
        return (int)SCARD_E_INVALID_HANDLE;
    for (i = 0; find_reader(NULL, i, name, atr, &atrLength); i++)
        needed += (unsigned int)strlen(name) + 1;
    if (i == 0)
        return (int)SCARD_E_NO_READERS_AVAILABLE;
    if (mszReaders != NULL && *pcchReaders < needed) {
        *pcchReaders = needed;
        return (int)SCARD_E_INSUFFICIENT_BUFFER;
    }
    *pcchReaders = needed;
    if (mszReaders == NULL)
        return SCARD_S_SUCCESS;
    for (i = 0; find_reader(NULL, i, name, atr, &atrLength); i++) {
        strcpy(mszReaders + at, name);
        at += (unsigned int)strlen(name) + 1;
    }
    mszReaders[at] = '\0';
    return SCARD_S_SUCCESS;
}

int SCardConnectA(size_t hContext, const char *szReader, unsigned int dwShareMode, unsigned int dwPreferredProtocols,
                  size_t *phCard, unsigned int *pdwActiveProtocol)
{
    unsigned char atr[36];
    unsigned int atrLength;
    int slot;
    (void)dwShareMode;

    if (hContext == 0)
        return (int)SCARD_E_INVALID_HANDLE;
    if (szReader == NULL || !find_reader(szReader, 0, NULL, atr, &atrLength))
        return (int)SCARD_E_UNKNOWN_READER;
    if (atrLength == 0)
        return (int)SCARD_E_NO_SMARTCARD;

    pthread_mutex_lock(&cardLock);
    for (slot = 0; slot < MAX_CARDS && cards[slot].reader[0] != '\0'; slot++)
        ;
    if (slot < MAX_CARDS) {
        strcpy(cards[slot].reader, szReader);
        cards[slot].protocol = (dwPreferredProtocols & SCARD_PROTOCOL_T1) ? SCARD_PROTOCOL_T1 : SCARD_PROTOCOL_T0;
        *phCard = (size_t)slot + 1;
        *pdwActiveProtocol = cards[slot].protocol;
    }
    pthread_mutex_unlock(&cardLock);
    return slot < MAX_CARDS ? SCARD_S_SUCCESS : (int)SCARD_E_INVALID_HANDLE;
}

/* Finds the slot of a connected card that is still in its reader, with that card's ATR. */
static int card_slot(size_t hCard, int *slot, unsigned char *atr, unsigned int *atrLength)
{
    if (hCard < 1 || hCard > MAX_CARDS || cards[hCard - 1].reader[0] == '\0')
        return (int)SCARD_E_INVALID_HANDLE;
    if (!find_reader(cards[hCard - 1].reader, 0, NULL, atr, atrLength) || *atrLength == 0)
        return (int)SCARD_W_REMOVED_CARD;
    *slot = (int)hCard - 1;
    return SCARD_S_SUCCESS;
}

int SCardStatusA(size_t hCard, char *szReaderName, unsigned int *pcchReaderLen, unsigned int *pdwState,
                 unsigned int *pdwProtocol, unsigned char *pbAtr, unsigned int *pcbAtrLen)
{
    unsigned char atr[36];
    unsigned int atrLength, nameLength;
    int slot, result = card_slot(hCard, &slot, atr, &atrLength);

    if (result != SCARD_S_SUCCESS)
        return result;
    nameLength = (unsigned int)strlen(cards[slot].reader) + 2;
    if ((szReaderName != NULL && *pcchReaderLen < nameLength) || (pbAtr != NULL && *pcbAtrLen < atrLength))
        return (int)SCARD_E_INSUFFICIENT_BUFFER;
    if (szReaderName != NULL) {
        strcpy(szReaderName, cards[slot].reader);
        szReaderName[nameLength - 1] = '\0';
    }
    if (pcchReaderLen != NULL)
        *pcchReaderLen = nameLength;
    *pdwState = SCARD_SPECIFIC;
    *pdwProtocol = cards[slot].protocol;
    if (pbAtr != NULL)
        memcpy(pbAtr, atr, atrLength);
    *pcbAtrLen = atrLength;
    return SCARD_S_SUCCESS;
}

/* Runs one command APDU on the card; writes the response APDU (data, SW1 SW2), returns its length. */
static unsigned int card_answer(const unsigned char *apdu, unsigned int length, unsigned char *out)
{
    unsigned int n = 0;
    unsigned short status;

    if (length < 4)
        status = 0x6700;                        /* wrong length */
    else if (apdu[0] != 0x00)
        status = 0x6E00;                        /* class not supported */
    else if (apdu[1] == 0xA4)                   /* SELECT by file id: the card holds the master file 3F00 */
        status = length < 7 || length > 8 || apdu[4] != 2 ? 0x6700 : apdu[2] != 0x00 ? 0x6A86
               : apdu[5] == 0x3F && apdu[6] == 0x00 ? 0x9000 : 0x6A82;
    else if (apdu[1] == 0x84 && length == 5) {  /* GET CHALLENGE: Le random bytes */
        for (; n < (apdu[4] ? apdu[4] : 256u); n++)
            out[n] = (unsigned char)(rand() & 0xFF);
        status = 0x9000;
    } else
        status = apdu[1] == 0x84 ? 0x6700 : 0x6D00; /* wrong length, instruction not supported */
    out[n++] = (unsigned char)(status >> 8);
    out[n++] = (unsigned char)(status & 0xFF);
    return n;
}

int SCardTransmit(size_t hCard, const void *pioSendPci, const unsigned char *pbSendBuffer, unsigned int cbSendLength,
                  void *pioRecvPci, unsigned char *pbRecvBuffer, unsigned int *pcbRecvLength)
{
    unsigned char atr[36], response[258];
    unsigned int atrLength, length;
    int slot, result = card_slot(hCard, &slot, atr, &atrLength);
    (void)pioSendPci; (void)pioRecvPci;

    if (result != SCARD_S_SUCCESS)
        return result;
    if (pbSendBuffer == NULL || cbSendLength == 0 || cbSendLength > 261)
        return (int)SCARD_E_INVALID_PARAMETER;
    length = card_answer(pbSendBuffer, cbSendLength, response);
    if (*pcbRecvLength < length)
        return (int)SCARD_E_INSUFFICIENT_BUFFER;
    memcpy(pbRecvBuffer, response, length);
    *pcbRecvLength = length;
    return SCARD_S_SUCCESS;
}

int SCardDisconnect(size_t hCard, unsigned int dwDisposition)
{
    (void)dwDisposition;
    if (hCard < 1 || hCard > MAX_CARDS || cards[hCard - 1].reader[0] == '\0')
        return (int)SCARD_E_INVALID_HANDLE;
    pthread_mutex_lock(&cardLock);
    cards[hCard - 1].reader[0] = '\0';
    pthread_mutex_unlock(&cardLock);
    return SCARD_S_SUCCESS;
}
