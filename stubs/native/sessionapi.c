/* Stand-in for the session host's session API DLLs (ctxwsapi.dll / ctxwsapi64.dll and
 * cutildll.dll / cutildll64.dll), the five functions CtxWsApiInterop imports: the session id, the
 * session protocol, opening a virtual channel, reading its data and freeing that data.
 * The host state comes from the environment, read on every call:
 *   HDX_SESSION_ID        this session's id (unset: no session id)
 *   HDX_SESSION_PROTOCOL  the protocol of that session (1 = ICA session)
 *   HDX_CHANNELS          the channels present, 7-character names, comma-separated ("CTXCPM ,CTXFLSH")
 *   HDX_CHANNEL_DATA_<name without trailing spaces>  the bytes a channel answers */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

#define MAX_OPEN_CHANNELS 64

/* Names of the channels opened so far; a channel handle is its slot + 1. */
static char opened[MAX_OPEN_CHANNELS][8];
static int openedCount;
static pthread_mutex_t openedLock = PTHREAD_MUTEX_INITIALIZER;

static int this_session(unsigned int *sessionId)
{
    const char *id = getenv("HDX_SESSION_ID");
    if (id == NULL || *id == '\0')
        return 0;
    *sessionId = (unsigned int)strtoul(id, NULL, 10);
    return 1;
}

static int channel_listed(const char *name)
{
    const char *list = getenv("HDX_CHANNELS");
    size_t length = strlen(name);
    while (list != NULL && *list != '\0') {
        const char *end = strchr(list, ',');
        size_t entry = end ? (size_t)(end - list) : strlen(list);
        if (entry == length && memcmp(list, name, length) == 0)
            return 1;
        list = end ? end + 1 : NULL;
    }
    return 0;
}

int CtxWSGetSessionId(unsigned int *sessionId)
{
    return this_session(sessionId);
}

unsigned int CtxGetSessionProtocol(unsigned int sessionId)
{
    unsigned int current;
    const char *protocol = getenv("HDX_SESSION_PROTOCOL");
    if (!this_session(&current) || current != sessionId || protocol == NULL)
        return 0;
    return (unsigned int)strtoul(protocol, NULL, 10);
}

void *CtxWSVirtualChannelOpen(void *hServer, unsigned int sessionId, const char *vcName)
{
    unsigned int current;
    int slot;
    (void)hServer;
    if (vcName == NULL || strlen(vcName) != 7 || !this_session(&current) || current != sessionId
        || !channel_listed(vcName))
        return NULL;

    pthread_mutex_lock(&openedLock);
    for (slot = 0; slot < openedCount && strcmp(opened[slot], vcName) != 0; slot++)
        ;
    if (slot == openedCount && openedCount < MAX_OPEN_CHANNELS)
        strcpy(opened[openedCount++], vcName);
    pthread_mutex_unlock(&openedLock);
    return slot < MAX_OPEN_CHANNELS ? (void *)(size_t)(slot + 1) : NULL;
}

int CtxWSGetVirtualDataFromChannel(void *hChannel, void **buffer, unsigned int *bytesReturned)
{
    size_t slot = (size_t)hChannel;
    char variable[32];
    const char *data;
    size_t length;

    if (slot < 1 || slot > (size_t)openedCount)
        return 0;
    snprintf(variable, sizeof variable, "HDX_CHANNEL_DATA_%s", opened[slot - 1]);
    while (variable[strlen(variable) - 1] == ' ')
        variable[strlen(variable) - 1] = '\0';

    data = getenv(variable);
    length = data ? strlen(data) : 0;
    *buffer = malloc(length + 1);
    if (*buffer == NULL)
        return 0;
    memcpy(*buffer, data ? data : "", length);
    *bytesReturned = (unsigned int)length;
    return 1;
}

void CtxWSFreeMemory(void *pMemory)
{
    free(pMemory);
}
