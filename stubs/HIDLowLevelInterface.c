/* Stand-in for the native HID library and its devices under Mono on Linux. A device is a
   file VVVV_PPPP in $HID_DEVICES while attached; each 8 bytes appended are a report. */
#include <X11/Xlib.h>
#include <fcntl.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/inotify.h>
#include <unistd.h>

static void (*_callback)(unsigned char *);
static int _device = -1, _inotify = -1;
static volatile int _reading;
static Window _window;
static pthread_t _reader, _watcher;

static void *Read(void *arg)
{
    unsigned char buffer[8];
    int n = 0, r;
    while (_reading)
        if ((r = read(_device, buffer + n, 8 - n)) <= 0)
            usleep(10000);
        else if ((n += r) == 8)
        {
            _callback(buffer);
            n = 0;
        }
    return NULL;
}

int OpenHIDDevice(unsigned short vendorId, unsigned short productId, void (*callback)(unsigned char *))
{
    char path[4096];
    snprintf(path, sizeof path, "%s/%04X_%04X", getenv("HID_DEVICES"), vendorId, productId);
    if ((_device = open(path, O_RDONLY)) < 0)
        return 0;
    lseek(_device, 0, SEEK_END);
    _callback = callback;
    _reading = 1;
    pthread_create(&_reader, NULL, Read, NULL);
    return 8;
}

void CloseHIDDevice(void)
{
    if (_device < 0)
        return;
    _reading = 0;
    pthread_join(_reader, NULL);
    close(_device);
    _device = -1;
}

/* Mono's Windows Forms on X11 takes this as a posted message */
static void *Watch(void *arg)
{
    Display *display = XOpenDisplay(NULL);
    XClientMessageEvent event = { ClientMessage, .format = 32, .data.l[1] = 0x0219 };
    char buffer[4096];
    struct inotify_event *e;
    event.message_type = XInternAtom(display, "_SWF_PostMessageAtom", False);
    for (ssize_t n; (n = read(_inotify, buffer, sizeof buffer)) > 0;)
        for (char *p = buffer; p < buffer + n; p += sizeof *e + e->len)
        {
            e = (struct inotify_event *)p;
            event.window = event.data.l[0] = _window;
            event.data.l[2] = e->mask & IN_CREATE ? 0x8000 : 0x8004;
            XSendEvent(display, _window, False, 0, (XEvent *)&event);
            XFlush(display);
        }
    return NULL;
}

void *RegisterHIDNotification(void *hWnd)
{
    _window = (Window)hWnd;
    if (_inotify < 0)
    {
        _inotify = inotify_init();
        inotify_add_watch(_inotify, getenv("HID_DEVICES"), IN_CREATE | IN_DELETE);
        pthread_create(&_watcher, NULL, Watch, NULL);
    }
    return hWnd;
}
