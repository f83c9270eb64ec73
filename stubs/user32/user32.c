/*
 * Stand-in for the Windows window-message functions of user32 (built into libuser32.so on
 * non-Windows systems by user32.targets). It implements exactly the functions that
 * Win32MessageHandler imports, plus PostMessageW for the driver-wrapper stand-in:
 *
 *   RegisterClassW, UnregisterClassW, CreateWindowExW, DestroyWindow, GetClassNameW,
 *   GetMessageW, TranslateMessage, DispatchMessageW, PostMessageW, PostQuitMessage,
 *   DefWindowProcW
 *
 * Everything lives in this process: a class table, a window table (class name, window
 * procedure, owning thread) and one message queue per thread. Strings are UTF-16 as on Windows.
 * Window handles are small integers that are never reused within a process run. Failing calls
 * set errno to the matching Windows error code, which .NET hands out as
 * Marshal.GetLastWin32Error() for imports declared with SetLastError = true.
 */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))

#define WM_DESTROY 0x0002u
#define WM_QUIT 0x0012u

#define ERROR_ACCESS_DENIED 5
#define ERROR_NOT_ENOUGH_MEMORY 8
#define ERROR_INVALID_PARAMETER 87
#define ERROR_INVALID_WINDOW_HANDLE 1400
#define ERROR_CANNOT_FIND_WND_CLASS 1407
#define ERROR_CLASS_ALREADY_EXISTS 1410
#define ERROR_CLASS_DOES_NOT_EXIST 1411
#define ERROR_CLASS_HAS_WINDOWS 1412

#define MAX_CLASS_NAME 256

typedef uint16_t WCHAR;

/* The window procedure: the marshalled delegate
 * WindowProcCallback(IntPtr hwnd, uint msg, uint wparam, IntPtr lparam). */
typedef intptr_t (*WNDPROC)(void *hwnd, uint32_t msg, uint32_t wparam, intptr_t lparam);

typedef struct
{
    uint32_t style;
    WNDPROC lpfnWndProc;
    int32_t cbClsExtra;
    int32_t cbWndExtra;
    void *hInstance;
    void *hIcon;
    void *hCursor;
    void *hbrBackground;
    const WCHAR *lpszMenuName;
    const WCHAR *lpszClassName;
} WNDCLASSW;

typedef struct
{
    int32_t x;
    int32_t y;
} POINT;

typedef struct
{
    void *hwnd;
    uint32_t message;
    uintptr_t wParam;
    intptr_t lParam;
    uint32_t time;
    POINT pt;
} MSG;

typedef struct msg_node
{
    MSG msg;
    struct msg_node *next;
} msg_node;

/* One per thread that creates a window or reads/ends its message loop. Freed when the thread
 * exits; its windows are removed then, as on Windows. */
typedef struct thread_queue
{
    pthread_cond_t cond;
    msg_node *head;
    msg_node *tail;
    int quit_posted;
    int quit_code;
    struct thread_queue *next;
} thread_queue;

typedef struct wnd_class
{
    WCHAR name[MAX_CLASS_NAME + 1];
    uint16_t atom;
    WNDPROC proc;
    struct wnd_class *next;
} wnd_class;

typedef struct window
{
    uintptr_t handle;
    WCHAR class_name[MAX_CLASS_NAME + 1];
    WNDPROC proc;
    thread_queue *owner;
    int destroying;
    struct window *next;
} window;

/* One lock guards all tables and queues; it is never held while a window procedure runs. */
static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static wnd_class *g_classes;
static window *g_windows;
static thread_queue *g_queues;
static uintptr_t g_next_handle = 0x10000;
static uint16_t g_next_atom = 0xC000;

static pthread_once_t g_key_once = PTHREAD_ONCE_INIT;
static pthread_key_t g_queue_key;
static __thread thread_queue *t_queue;

static void thread_exit(void *arg);

static void make_key(void)
{
    pthread_key_create(&g_queue_key, thread_exit);
}

static size_t wlen(const WCHAR *s)
{
    size_t n = 0;
    while (s[n] != 0)
    {
        n++;
    }
    return n;
}

static WCHAR fold(WCHAR c)
{
    return (c >= 'a' && c <= 'z') ? (WCHAR)(c - 'a' + 'A') : c;
}

/* Class names compare case-insensitively, as on Windows. */
static int wequal(const WCHAR *a, const WCHAR *b)
{
    while (*a != 0 && fold(*a) == fold(*b))
    {
        a++;
        b++;
    }
    return fold(*a) == fold(*b);
}

static uint32_t tick_count(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint32_t)((uint64_t)ts.tv_sec * 1000u + (uint64_t)ts.tv_nsec / 1000000u);
}

/* A class name argument is either a string or an atom (a value below 0x10000). Lock held. */
static wnd_class *find_class(const WCHAR *name)
{
    wnd_class *c;
    for (c = g_classes; c != NULL; c = c->next)
    {
        if ((uintptr_t)name < 0x10000 ? c->atom == (uint16_t)(uintptr_t)name : wequal(c->name, name))
        {
            return c;
        }
    }
    return NULL;
}

/* Lock held. */
static window *find_window(void *hwnd)
{
    window *w;
    if (hwnd == NULL)
    {
        return NULL;
    }
    for (w = g_windows; w != NULL; w = w->next)
    {
        if (w->handle == (uintptr_t)hwnd)
        {
            return w;
        }
    }
    return NULL;
}

/* The calling thread's queue, created on first use. Lock held. */
static thread_queue *current_queue(void)
{
    thread_queue *q;
    if (t_queue != NULL)
    {
        return t_queue;
    }
    pthread_once(&g_key_once, make_key);
    q = calloc(1, sizeof(*q));
    if (q == NULL)
    {
        return NULL;
    }
    pthread_cond_init(&q->cond, NULL);
    q->next = g_queues;
    g_queues = q;
    t_queue = q;
    pthread_setspecific(g_queue_key, q);
    return q;
}

/* Removes the posted messages of one window, or of all windows when hwnd is NULL and all is
 * set. Lock held. */
static void purge(thread_queue *q, void *hwnd, int all)
{
    msg_node **link = &q->head;
    q->tail = NULL;
    while (*link != NULL)
    {
        msg_node *n = *link;
        if (all || n->msg.hwnd == hwnd)
        {
            *link = n->next;
            free(n);
        }
        else
        {
            q->tail = n;
            link = &n->next;
        }
    }
}

/* Lock held. */
static void unlink_window(window *target)
{
    window **link;
    for (link = &g_windows; *link != NULL; link = &(*link)->next)
    {
        if (*link == target)
        {
            *link = target->next;
            return;
        }
    }
}

static void thread_exit(void *arg)
{
    thread_queue *q = arg;
    thread_queue **qlink;
    window **link;

    pthread_mutex_lock(&g_lock);
    t_queue = NULL;
    link = &g_windows;
    while (*link != NULL)
    {
        window *w = *link;
        if (w->owner == q)
        {
            *link = w->next;
            free(w);
        }
        else
        {
            link = &w->next;
        }
    }
    for (qlink = &g_queues; *qlink != NULL; qlink = &(*qlink)->next)
    {
        if (*qlink == q)
        {
            *qlink = q->next;
            break;
        }
    }
    purge(q, NULL, 1);
    pthread_mutex_unlock(&g_lock);

    pthread_cond_destroy(&q->cond);
    free(q);
}

EXPORT uint16_t RegisterClassW(const WNDCLASSW *wndClass)
{
    wnd_class *c;
    size_t n;
    uint16_t atom;

    if (wndClass == NULL || wndClass->lpfnWndProc == NULL || wndClass->lpszClassName == NULL ||
        (uintptr_t)wndClass->lpszClassName < 0x10000)
    {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    n = wlen(wndClass->lpszClassName);
    if (n == 0 || n > MAX_CLASS_NAME)
    {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }

    pthread_mutex_lock(&g_lock);
    if (find_class(wndClass->lpszClassName) != NULL)
    {
        pthread_mutex_unlock(&g_lock);
        errno = ERROR_CLASS_ALREADY_EXISTS;
        return 0;
    }
    c = calloc(1, sizeof(*c));
    if (c == NULL || g_next_atom == 0)
    {
        pthread_mutex_unlock(&g_lock);
        free(c);
        errno = ERROR_NOT_ENOUGH_MEMORY;
        return 0;
    }
    memcpy(c->name, wndClass->lpszClassName, n * sizeof(WCHAR));
    c->proc = wndClass->lpfnWndProc;
    c->atom = g_next_atom++;
    c->next = g_classes;
    g_classes = c;
    atom = c->atom;
    pthread_mutex_unlock(&g_lock);
    return atom;
}

EXPORT int32_t UnregisterClassW(const WCHAR *className, void *hInstance)
{
    wnd_class **link;
    wnd_class *c;
    window *w;

    (void)hInstance;
    if (className == NULL)
    {
        errno = ERROR_CLASS_DOES_NOT_EXIST;
        return 0;
    }
    pthread_mutex_lock(&g_lock);
    c = find_class(className);
    if (c == NULL)
    {
        pthread_mutex_unlock(&g_lock);
        errno = ERROR_CLASS_DOES_NOT_EXIST;
        return 0;
    }
    for (w = g_windows; w != NULL; w = w->next)
    {
        if (wequal(w->class_name, c->name))
        {
            pthread_mutex_unlock(&g_lock);
            errno = ERROR_CLASS_HAS_WINDOWS;
            return 0;
        }
    }
    for (link = &g_classes; *link != NULL; link = &(*link)->next)
    {
        if (*link == c)
        {
            *link = c->next;
            break;
        }
    }
    pthread_mutex_unlock(&g_lock);
    free(c);
    return 1;
}

/* Creates a window of a registered class, owned by the calling thread. Position, size, styles,
 * parent, menu, instance and creation parameter are accepted and ignored; no messages are sent
 * during creation. */
EXPORT void *CreateWindowExW(uint32_t exStyle, const WCHAR *className, const WCHAR *windowName,
                             uint32_t style, int32_t x, int32_t y, int32_t width, int32_t height,
                             void *parent, void *menu, void *hInstance, void *param)
{
    wnd_class *c;
    window *w;
    thread_queue *q;
    uintptr_t handle;

    (void)exStyle; (void)windowName; (void)style; (void)x; (void)y; (void)width; (void)height;
    (void)parent; (void)menu; (void)hInstance; (void)param;

    if (className == NULL)
    {
        errno = ERROR_CANNOT_FIND_WND_CLASS;
        return NULL;
    }
    pthread_mutex_lock(&g_lock);
    c = find_class(className);
    if (c == NULL)
    {
        pthread_mutex_unlock(&g_lock);
        errno = ERROR_CANNOT_FIND_WND_CLASS;
        return NULL;
    }
    q = current_queue();
    w = calloc(1, sizeof(*w));
    if (q == NULL || w == NULL)
    {
        pthread_mutex_unlock(&g_lock);
        free(w);
        errno = ERROR_NOT_ENOUGH_MEMORY;
        return NULL;
    }
    memcpy(w->class_name, c->name, sizeof(w->class_name));
    w->proc = c->proc;
    w->owner = q;
    w->handle = g_next_handle;
    g_next_handle += 4;
    w->next = g_windows;
    g_windows = w;
    handle = w->handle;
    pthread_mutex_unlock(&g_lock);
    return (void *)handle;
}

/* Sends WM_DESTROY to the window procedure, then removes the window and the messages still
 * posted to it. Only the owning thread may destroy a window. */
EXPORT int32_t DestroyWindow(void *hwnd)
{
    window *w;
    WNDPROC proc;

    pthread_mutex_lock(&g_lock);
    w = find_window(hwnd);
    if (w == NULL || w->destroying)
    {
        pthread_mutex_unlock(&g_lock);
        errno = ERROR_INVALID_WINDOW_HANDLE;
        return 0;
    }
    if (w->owner != t_queue)
    {
        pthread_mutex_unlock(&g_lock);
        errno = ERROR_ACCESS_DENIED;
        return 0;
    }
    w->destroying = 1;
    proc = w->proc;
    pthread_mutex_unlock(&g_lock);

    proc(hwnd, WM_DESTROY, 0, 0);

    pthread_mutex_lock(&g_lock);
    w = find_window(hwnd);
    if (w != NULL)
    {
        unlink_window(w);
        purge(w->owner, hwnd, 0);
        free(w);
    }
    pthread_mutex_unlock(&g_lock);
    return 1;
}

/* Copies the class name, truncated to maxCount - 1 characters, and returns its length. */
EXPORT int32_t GetClassNameW(void *hwnd, WCHAR *className, int32_t maxCount)
{
    window *w;
    size_t n;

    if (className == NULL || maxCount <= 0)
    {
        errno = ERROR_INVALID_PARAMETER;
        return 0;
    }
    pthread_mutex_lock(&g_lock);
    w = find_window(hwnd);
    if (w == NULL)
    {
        pthread_mutex_unlock(&g_lock);
        errno = ERROR_INVALID_WINDOW_HANDLE;
        return 0;
    }
    n = wlen(w->class_name);
    if (n > (size_t)(maxCount - 1))
    {
        n = (size_t)(maxCount - 1);
    }
    memcpy(className, w->class_name, n * sizeof(WCHAR));
    className[n] = 0;
    pthread_mutex_unlock(&g_lock);
    return (int32_t)n;
}

/* Appends a message to the queue of the thread owning hwnd. Fails for an unknown window
 * (including NULL) or one being destroyed. */
EXPORT int32_t PostMessageW(void *hwnd, uint32_t msg, uintptr_t wParam, intptr_t lParam)
{
    window *w;
    msg_node *n;
    thread_queue *q;

    pthread_mutex_lock(&g_lock);
    w = find_window(hwnd);
    if (w == NULL || w->destroying)
    {
        pthread_mutex_unlock(&g_lock);
        errno = ERROR_INVALID_WINDOW_HANDLE;
        return 0;
    }
    n = calloc(1, sizeof(*n));
    if (n == NULL)
    {
        pthread_mutex_unlock(&g_lock);
        errno = ERROR_NOT_ENOUGH_MEMORY;
        return 0;
    }
    n->msg.hwnd = hwnd;
    n->msg.message = msg;
    n->msg.wParam = wParam;
    n->msg.lParam = lParam;
    n->msg.time = tick_count();
    q = w->owner;
    if (q->tail != NULL)
    {
        q->tail->next = n;
    }
    else
    {
        q->head = n;
    }
    q->tail = n;
    pthread_cond_signal(&q->cond);
    pthread_mutex_unlock(&g_lock);
    return 1;
}

/* Makes the calling thread's GetMessageW return WM_QUIT once the messages already posted have
 * been retrieved, as on Windows. */
EXPORT void PostQuitMessage(int32_t exitCode)
{
    thread_queue *q;

    pthread_mutex_lock(&g_lock);
    q = current_queue();
    if (q != NULL)
    {
        q->quit_posted = 1;
        q->quit_code = exitCode;
        pthread_cond_signal(&q->cond);
    }
    pthread_mutex_unlock(&g_lock);
}

static int matches(const MSG *m, void *hwnd, uint32_t filterMin, uint32_t filterMax)
{
    if (hwnd != NULL && m->hwnd != hwnd)
    {
        return 0;
    }
    if ((filterMin != 0 || filterMax != 0) && (m->message < filterMin || m->message > filterMax))
    {
        return 0;
    }
    return 1;
}

/* Waits for a message of the calling thread. Returns 0 for WM_QUIT, -1 on error, 1 otherwise. */
EXPORT int32_t GetMessageW(MSG *msg, void *hwnd, uint32_t filterMin, uint32_t filterMax)
{
    thread_queue *q;

    if (msg == NULL)
    {
        errno = ERROR_INVALID_PARAMETER;
        return -1;
    }
    pthread_mutex_lock(&g_lock);
    if (hwnd != NULL && find_window(hwnd) == NULL)
    {
        pthread_mutex_unlock(&g_lock);
        errno = ERROR_INVALID_WINDOW_HANDLE;
        return -1;
    }
    q = current_queue();
    if (q == NULL)
    {
        pthread_mutex_unlock(&g_lock);
        errno = ERROR_NOT_ENOUGH_MEMORY;
        return -1;
    }
    for (;;)
    {
        msg_node **link;
        msg_node *prev = NULL;
        for (link = &q->head; *link != NULL; prev = *link, link = &(*link)->next)
        {
            msg_node *n = *link;
            if (matches(&n->msg, hwnd, filterMin, filterMax))
            {
                *link = n->next;
                if (q->tail == n)
                {
                    q->tail = prev;
                }
                *msg = n->msg;
                pthread_mutex_unlock(&g_lock);
                free(n);
                return 1;
            }
        }
        if (q->quit_posted)
        {
            q->quit_posted = 0;
            memset(msg, 0, sizeof(*msg));
            msg->message = WM_QUIT;
            msg->wParam = (uintptr_t)(intptr_t)q->quit_code;
            msg->time = tick_count();
            pthread_mutex_unlock(&g_lock);
            return 0;
        }
        pthread_cond_wait(&q->cond, &g_lock);
    }
}

EXPORT int32_t TranslateMessage(const MSG *msg)
{
    (void)msg;
    return 0;
}

/* Calls the window procedure of msg->hwnd on the calling thread and returns its result; 0 when
 * the message has no (or no longer a) window. */
EXPORT intptr_t DispatchMessageW(const MSG *msg)
{
    window *w;
    WNDPROC proc;

    if (msg == NULL)
    {
        return 0;
    }
    pthread_mutex_lock(&g_lock);
    w = find_window(msg->hwnd);
    proc = (w != NULL) ? w->proc : NULL;
    pthread_mutex_unlock(&g_lock);
    if (proc == NULL)
    {
        return 0;
    }
    return proc(msg->hwnd, msg->message, (uint32_t)msg->wParam, msg->lParam);
}

EXPORT intptr_t DefWindowProcW(void *hwnd, uint32_t msg, uintptr_t wParam, intptr_t lParam)
{
    (void)hwnd; (void)msg; (void)wParam; (void)lParam;
    return 0;
}
