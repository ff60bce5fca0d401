/* Stand-in for the user32.dll window calls VC.Flash makes: RegisterWindowMessage, EnumWindows,
 * GetClassName, GetWindowText and SendMessage. The session's top-level windows come from the
 * environment, read on every call: HDX_WINDOWS = "Class|Title;Class|Title", window handle =
 * position + 1. Strings arrive and leave as Mono marshals them on Linux (UTF-8). SendMessage
 * delivers nothing: it prints to stdout what it sent and to which window. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <pthread.h>

#define MAX_MESSAGES 256

/* Names registered so far; message id = 0xC000 + slot. */
static char *messages[MAX_MESSAGES];
static int messageCount;
static pthread_mutex_t messageLock = PTHREAD_MUTEX_INITIALIZER;

/* Copies the class (part 0) or title (part 1) of window hWnd into out and returns its length
 * as copied; -1 if there is no such window. */
static int window_part(void *hWnd, int part, char *out, int size)
{
    const char *list = getenv("HDX_WINDOWS");
    size_t index = (size_t)hWnd, length;
    const char *end, *bar;

    if (size > 0)
        out[0] = '\0';
    if (list == NULL || *list == '\0' || index < 1)
        return -1;
    for (; index > 1; index--) {
        list = strchr(list, ';');
        if (list == NULL)
            return -1;
        list++;
    }
    end = strchr(list, ';');
    if (end == NULL)
        end = list + strlen(list);
    bar = memchr(list, '|', (size_t)(end - list));
    if (part == 0)
        end = bar ? bar : end;
    else
        list = bar ? bar + 1 : end;

    length = (size_t)(end - list);
    if (size <= 0)
        return 0;
    if (length > (size_t)size - 1)
        length = (size_t)size - 1;
    memcpy(out, list, length);
    out[length] = '\0';
    return (int)length;
}

static int window_count(void)
{
    const char *list = getenv("HDX_WINDOWS");
    int count;
    if (list == NULL || *list == '\0')
        return 0;
    for (count = 1; (list = strchr(list, ';')) != NULL; list++)
        count++;
    return count;
}

unsigned int RegisterWindowMessage(const char *name)
{
    int slot;
    if (name == NULL || *name == '\0')
        return 0;
    pthread_mutex_lock(&messageLock);
    for (slot = 0; slot < messageCount && strcasecmp(messages[slot], name) != 0; slot++)
        ;
    if (slot == messageCount && messageCount < MAX_MESSAGES)
        messages[messageCount++] = strdup(name);
    pthread_mutex_unlock(&messageLock);
    return slot < MAX_MESSAGES ? 0xC000u + (unsigned int)slot : 0;
}

int EnumWindows(int (*callback)(void *hWnd, int lParam), int lParam)
{
    int count = window_count(), i;
    for (i = 1; i <= count; i++)
        if (!callback((void *)(size_t)i, lParam))
            break;
    return 1;
}

int GetClassName(void *hWnd, char *className, int maxCount)
{
    int length = window_part(hWnd, 0, className, maxCount);
    return length < 0 ? 0 : length;
}

int GetWindowText(void *hWnd, char *text, int maxCount)
{
    int length = window_part(hWnd, 1, text, maxCount);
    return length < 0 ? 0 : length;
}

void *SendMessage(void *hWnd, unsigned int msg, int wParam, int lParam)
{
    char className[256], title[256];
    const char *name = NULL;

    if (window_part(hWnd, 0, className, sizeof className) < 0)
        return NULL;
    window_part(hWnd, 1, title, sizeof title);
    pthread_mutex_lock(&messageLock);
    if (msg >= 0xC000u && msg < 0xC000u + (unsigned int)messageCount)
        name = messages[msg - 0xC000u];
    pthread_mutex_unlock(&messageLock);

    printf("SendMessage: window %zu (class %s, title \"%s\") message 0x%X%s%s%s wParam %d lParam %d\n",
           (size_t)hWnd, className, title, msg, name ? " (" : "", name ? name : "", name ? ")" : "",
           wParam, lParam);
    fflush(stdout);
    return NULL;
}
