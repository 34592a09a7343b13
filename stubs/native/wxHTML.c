/* Stand-in for wxHTML.dll, the native HTML renderer that the file view's HTMLControl
 * (src/GALRALIX/Controls/HTMLViewer/HTMLControl.cs) hosts in its window. Plain stand-in: it
 * renders nothing. CreateHTMLWindow returns a handle that keeps the last HTML given to
 * HTMLWindow_SetHTML (UTF-16, as the LPWStr marshalling sends it) and reports no child window
 * (htmlWnd stays 0), so the control never moves one; the panel stays blank.
 * Build: gcc -shared -fPIC -o libwxHTML.so wxHTML.c */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define WX_EXPORT __attribute__((visibility("default")))

typedef struct HTMLWindow
{
    void *parent;
    uint16_t *html;
} HTMLWindow;

WX_EXPORT void *CreateHTMLWindow(void *instance, void *parentWindow, void **htmlWnd)
{
    HTMLWindow *window = (HTMLWindow *)calloc(1, sizeof(HTMLWindow));
    (void)instance;
    if (window != NULL)
    {
        window->parent = parentWindow;
    }
    if (htmlWnd != NULL)
    {
        *htmlWnd = NULL;
    }
    return window;
}

WX_EXPORT void HTMLWindow_SetHTML(void *htmlWindow, const uint16_t *html)
{
    HTMLWindow *window = (HTMLWindow *)htmlWindow;
    size_t length = 0;
    if (window == NULL)
    {
        return;
    }
    while (html != NULL && html[length] != 0)
    {
        length++;
    }
    free(window->html);
    window->html = (uint16_t *)malloc((length + 1) * sizeof(uint16_t));
    if (window->html != NULL)
    {
        if (length > 0)
        {
            memcpy(window->html, html, length * sizeof(uint16_t));
        }
        window->html[length] = 0;
    }
}
