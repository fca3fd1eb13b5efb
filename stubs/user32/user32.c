/*
 * Stand-in for Windows' user32.dll on Linux: libuser32.so over Xlib, for running the program under
 * Mono on an X server. It exports only the user32 entry points that the program's DllImports name.
 * Window handles are X window ids; each call reads or changes the X server's real state. A form of
 * this process is a frame (a child of the root) holding its client window, whose id is the form's
 * handle: every call accepts either id and acts on the frame.
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/Xatom.h>
#include <X11/extensions/XRes.h>
#include <pthread.h>
#include <poll.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef int BOOL;
typedef intptr_t HWND;
typedef struct { int left, top, right, bottom; } RECT;
typedef struct { int x, y; } POINT;
typedef struct { unsigned length, flags, showCmd; POINT ptMinPosition, ptMaxPosition; RECT rcNormalPosition; } WINDOWPLACEMENT;
typedef BOOL (*WNDENUMPROC)(HWND, intptr_t);

#define SW_HIDE 0
#define SW_SHOWNORMAL 1
#define WM_HOTKEY 0x0312
#define MAX_HOTKEYS 64

static Display *s_Display;
static Display *s_HotKeyDisplay;
static int s_LastError;
static int (*s_PreviousErrorHandler)(Display *, XErrorEvent *);
static pthread_mutex_t s_Lock = PTHREAD_MUTEX_INITIALIZER;

/* Errors on this library's connections are kept for the caller; the rest go to the handler
 * that was there before (Mono's). */
static int onError(Display *display, XErrorEvent *error)
{
    if (display == s_Display || display == s_HotKeyDisplay)
    {
        s_LastError = error->error_code;
        return 0;
    }
    return s_PreviousErrorHandler ? s_PreviousErrorHandler(display, error) : 0;
}

static Display *display(void)
{
    if (!s_Display)
    {
        s_Display = XOpenDisplay(NULL);
        s_PreviousErrorHandler = XSetErrorHandler(onError);
    }
    return s_Display;
}

static Window topLevel(Display *d, Window w)
{
    Window root, parent, *children;
    unsigned count;
    while (XQueryTree(d, w, &root, &parent, &children, &count))
    {
        if (children) XFree(children);
        if (parent == root || parent == None) return w;
        w = parent;
    }
    return w;
}

static unsigned long processId(Display *d, Window w)
{
    XResClientIdSpec spec = { w, XRES_CLIENT_ID_PID_MASK };
    XResClientIdValue *values = NULL;
    long count = 0, i;
    unsigned long pid = 0;
    if (XResQueryClientIds(d, 1, &spec, &count, &values) == Success)
    {
        for (i = 0; i < count; i++)
            if (XResGetClientIdType(&values[i]) == XRES_CLIENT_ID_PID) pid = XResGetClientPid(&values[i]);
        XResClientIdsDestroy(count, values);
    }
    return pid;
}

static int hasAtom(Display *d, Window w, const char *property, const char *value)
{
    Atom type, *atoms = NULL;
    int format, found = 0;
    unsigned long count = 0, after, i;
    if (XGetWindowProperty(d, w, XInternAtom(d, property, False), 0, 32, False, XA_ATOM, &type, &format,
                           &count, &after, (unsigned char **)&atoms) == Success && atoms)
    {
        for (i = 0; i < count; i++) found |= atoms[i] == XInternAtom(d, value, False);
        XFree(atoms);
    }
    return found;
}

/* The title in UTF-8: _NET_WM_NAME, else WM_NAME. A dock (a panel) has none, like Windows' taskbar,
 * and so has a window that no window manager would manage (override-redirect: a menu, a tooltip). */
static char *title(Display *d, Window w)
{
    XWindowAttributes attributes;
    Atom type;
    int format;
    unsigned long count, after;
    unsigned char *name = NULL;
    char *result = NULL;
    w = topLevel(d, w);
    if (!XGetWindowAttributes(d, w, &attributes) || attributes.override_redirect ||
        hasAtom(d, w, "_NET_WM_WINDOW_TYPE", "_NET_WM_WINDOW_TYPE_DOCK")) return strdup("");
    if (XGetWindowProperty(d, w, XInternAtom(d, "_NET_WM_NAME", False), 0, 1024, False,
                           XInternAtom(d, "UTF8_STRING", False), &type, &format, &count, &after, &name) == Success && name)
    {
        result = strdup((char *)name);
        XFree(name);
    }
    else if (XFetchName(d, w, (char **)&name) && name)
    {
        result = strdup((char *)name);
        XFree(name);
    }
    return result ? result : strdup("");
}

static int copyText(const char *text, char *buffer, int size)
{
    int length = (int)strlen(text);
    if (size <= 0) return 0;
    if (length >= size) length = size - 1;
    memcpy(buffer, text, length);
    buffer[length] = 0;
    return length;
}

BOOL EnumWindows(WNDENUMPROC callback, intptr_t param)
{
    Display *d = display();
    Window root, parent, *children = NULL, *inner = NULL;
    unsigned count = 0, innerCount = 0;
    int i;
    pid_t self = getpid();
    if (!XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &count)) return 0;
    /* XQueryTree lists bottom first; Windows enumerates topmost first. */
    for (i = (int)count - 1; i >= 0; i--)
    {
        Window reported = children[i];
        if (processId(d, children[i]) == (unsigned long)self &&
            XQueryTree(d, children[i], &root, &parent, &inner, &innerCount) && innerCount > 0)
        {
            reported = inner[0];
        }
        if (inner) { XFree(inner); inner = NULL; }
        if (!callback((HWND)reported, param)) break;
    }
    if (children) XFree(children);
    return 1;
}

int GetWindowTextLength(HWND hWnd)
{
    char *text = title(display(), (Window)hWnd);
    int length = (int)strlen(text);
    free(text);
    return length;
}

int GetWindowText(HWND hWnd, char *buffer, int size)
{
    char *text = title(display(), (Window)hWnd);
    int length = copyText(text, buffer, size);
    free(text);
    return length;
}

int GetClassName(HWND hWnd, char *buffer, int size)
{
    Display *d = display();
    XClassHint hint = { NULL, NULL };
    int length = 0;
    if (XGetClassHint(d, topLevel(d, (Window)hWnd), &hint))
    {
        length = copyText(hint.res_class ? hint.res_class : "", buffer, size);
        if (hint.res_name) XFree(hint.res_name);
        if (hint.res_class) XFree(hint.res_class);
    }
    else if (size > 0)
    {
        buffer[0] = 0;
    }
    return length;
}

BOOL IsWindow(HWND hWnd)
{
    XWindowAttributes attributes;
    return hWnd != 0 && XGetWindowAttributes(display(), (Window)hWnd, &attributes) != 0;
}

BOOL IsWindowVisible(HWND hWnd)
{
    Display *d = display();
    XWindowAttributes attributes;
    return XGetWindowAttributes(d, topLevel(d, (Window)hWnd), &attributes) && attributes.map_state != IsUnmapped;
}

/* SW_HIDE unmaps the frame, every other command maps it; the answer is whether it was visible. */
BOOL ShowWindow(HWND hWnd, int command)
{
    Display *d = display();
    Window frame = topLevel(d, (Window)hWnd);
    BOOL wasVisible = IsWindowVisible(hWnd);
    if (command == SW_HIDE) XUnmapWindow(d, frame);
    else XMapWindow(d, frame);
    XSync(d, False);
    return wasVisible;
}

BOOL SetForegroundWindow(HWND hWnd)
{
    Display *d = display();
    Window frame = topLevel(d, (Window)hWnd);
    s_LastError = 0;
    XRaiseWindow(d, frame);
    if (IsWindowVisible(hWnd)) XSetInputFocus(d, frame, RevertToParent, CurrentTime);
    XSync(d, False);
    return s_LastError == 0;
}

/* The process that made the window, by the X-Resource extension; X knows no threads, so the process
 * id is returned for the thread's too. */
unsigned GetWindowThreadProcessId(HWND hWnd, unsigned *processIdOut)
{
    Display *d = display();
    unsigned pid = (unsigned)processId(d, topLevel(d, (Window)hWnd));
    if (processIdOut) *processIdOut = pid;
    return pid;
}

/* X windows carry no HICON: no icon, by message or by class. */
intptr_t SendMessage(HWND hWnd, unsigned message, intptr_t wParam, intptr_t lParam)
{
    return 0;
}

unsigned GetClassLong(HWND hWnd, int index)
{
    return 0;
}

BOOL GetWindowRect(HWND hWnd, RECT *rect)
{
    Display *d = display();
    Window frame = topLevel(d, (Window)hWnd), child;
    XWindowAttributes attributes;
    int x, y;
    if (!XGetWindowAttributes(d, frame, &attributes)) return 0;
    XTranslateCoordinates(d, frame, attributes.root, -attributes.border_width, -attributes.border_width, &x, &y, &child);
    rect->left = x;
    rect->top = y;
    rect->right = x + attributes.width + 2 * attributes.border_width;
    rect->bottom = y + attributes.height + 2 * attributes.border_width;
    return 1;
}

/* The size given, like GetWindowRect's, takes in the border. */
BOOL MoveWindow(HWND hWnd, int x, int y, int width, int height, BOOL repaint)
{
    Display *d = display();
    Window frame = topLevel(d, (Window)hWnd);
    XWindowAttributes attributes;
    if (!XGetWindowAttributes(d, frame, &attributes)) return 0;
    width -= 2 * attributes.border_width;
    height -= 2 * attributes.border_width;
    s_LastError = 0;
    XMoveResizeWindow(d, frame, x, y, width > 0 ? width : 1, height > 0 ? height : 1);
    XSync(d, False);
    return s_LastError == 0;
}

BOOL GetWindowPlacement(HWND hWnd, WINDOWPLACEMENT *placement)
{
    if (!GetWindowRect(hWnd, &placement->rcNormalPosition)) return 0;
    placement->flags = 0;
    placement->showCmd = IsWindowVisible(hWnd) ? SW_SHOWNORMAL : SW_HIDE;
    placement->ptMinPosition.x = placement->ptMinPosition.y = -1;
    placement->ptMaxPosition.x = placement->ptMaxPosition.y = -1;
    return 1;
}

BOOL SetWindowPlacement(HWND hWnd, const WINDOWPLACEMENT *placement)
{
    const RECT *r = &placement->rcNormalPosition;
    if (!MoveWindow(hWnd, r->left, r->top, r->right - r->left, r->bottom - r->top, 1)) return 0;
    ShowWindow(hWnd, placement->showCmd);
    return 1;
}

/* Hotkeys: grabbed on the root window through a connection of their own, watched by a thread
 * that posts WM_HOTKEY to the registering window as Mono's message loop takes a posted message. */
typedef struct { HWND window; int id; unsigned modifiers, vk, state; KeyCode keyCode; } HotKey;
static HotKey s_HotKeys[MAX_HOTKEYS];
static int s_HotKeyCount;

static void postHotKey(const HotKey *hotKey)
{
    XEvent event;
    memset(&event, 0, sizeof(event));
    event.xclient.type = ClientMessage;
    event.xclient.window = (Window)hotKey->window;
    event.xclient.message_type = XInternAtom(s_HotKeyDisplay, "_SWF_PostMessageAtom", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = (long)hotKey->window;
    event.xclient.data.l[1] = WM_HOTKEY;
    event.xclient.data.l[2] = hotKey->id;
    event.xclient.data.l[3] = (long)(hotKey->modifiers | (hotKey->vk << 16));
    XSendEvent(s_HotKeyDisplay, (Window)hotKey->window, False, NoEventMask, &event);
    XFlush(s_HotKeyDisplay);
}

static void *watchHotKeys(void *unused)
{
    struct pollfd descriptor = { ConnectionNumber(s_HotKeyDisplay), POLLIN, 0 };
    XEvent event;
    int i;
    for (;;)
    {
        pthread_mutex_lock(&s_Lock);
        while (XPending(s_HotKeyDisplay))
        {
            XNextEvent(s_HotKeyDisplay, &event);
            if (event.type != KeyPress) continue;
            /* The newest registration of a key wins. */
            for (i = s_HotKeyCount - 1; i >= 0; i--)
            {
                unsigned state = event.xkey.state & (ShiftMask | ControlMask | Mod1Mask | Mod4Mask);
                if (s_HotKeys[i].keyCode == event.xkey.keycode && s_HotKeys[i].state == state)
                {
                    postHotKey(&s_HotKeys[i]);
                    break;
                }
            }
        }
        pthread_mutex_unlock(&s_Lock);
        poll(&descriptor, 1, 100);
    }
    return NULL;
}

static KeySym keySym(unsigned vk)
{
    if (vk >= 0x70 && vk <= 0x87) return XK_F1 + (vk - 0x70);
    if (vk >= 'A' && vk <= 'Z') return XK_a + (vk - 'A');
    if (vk >= '0' && vk <= '9') return XK_0 + (vk - '0');
    return NoSymbol;
}

BOOL RegisterHotKey(HWND hWnd, int id, unsigned modifiers, unsigned vk)
{
    static const unsigned masks[][2] = { { 1, Mod1Mask }, { 2, ControlMask }, { 4, ShiftMask }, { 8, Mod4Mask } };
    pthread_t thread;
    HotKey hotKey = { hWnd, id, modifiers, vk, 0, 0 };
    KeySym sym = keySym(vk);
    BOOL registered;
    int i;
    display();
    if (sym == NoSymbol || s_HotKeyCount == MAX_HOTKEYS) return 0;
    pthread_mutex_lock(&s_Lock);
    if (!s_HotKeyDisplay)
    {
        s_HotKeyDisplay = XOpenDisplay(NULL);
        if (!s_HotKeyDisplay || pthread_create(&thread, NULL, watchHotKeys, NULL) != 0)
        {
            pthread_mutex_unlock(&s_Lock);
            return 0;
        }
    }
    for (i = 0; i < 4; i++) if (modifiers & masks[i][0]) hotKey.state |= masks[i][1];
    hotKey.keyCode = XKeysymToKeycode(s_HotKeyDisplay, sym);
    s_LastError = 0;
    XGrabKey(s_HotKeyDisplay, hotKey.keyCode, hotKey.state, DefaultRootWindow(s_HotKeyDisplay), False,
             GrabModeAsync, GrabModeAsync);
    XSync(s_HotKeyDisplay, False);
    /* BadAccess: another program holds the key. */
    registered = hotKey.keyCode != 0 && s_LastError == 0;
    if (registered) s_HotKeys[s_HotKeyCount++] = hotKey;
    pthread_mutex_unlock(&s_Lock);
    return registered;
}

BOOL UnregisterHotKey(HWND hWnd, int id)
{
    int i, j, shared = 0;
    pthread_mutex_lock(&s_Lock);
    for (i = 0; i < s_HotKeyCount && (s_HotKeys[i].window != hWnd || s_HotKeys[i].id != id); i++);
    if (i == s_HotKeyCount)
    {
        pthread_mutex_unlock(&s_Lock);
        return 0;
    }
    /* The key stays grabbed while another registration holds it. */
    for (j = 0; j < s_HotKeyCount; j++)
        if (j != i && s_HotKeys[j].keyCode == s_HotKeys[i].keyCode && s_HotKeys[j].state == s_HotKeys[i].state) shared = 1;
    if (!shared)
    {
        XUngrabKey(s_HotKeyDisplay, s_HotKeys[i].keyCode, s_HotKeys[i].state, DefaultRootWindow(s_HotKeyDisplay));
        XSync(s_HotKeyDisplay, False);
    }
    memmove(&s_HotKeys[i], &s_HotKeys[i + 1], (s_HotKeyCount - i - 1) * sizeof(HotKey));
    s_HotKeyCount--;
    pthread_mutex_unlock(&s_Lock);
    return 1;
}
