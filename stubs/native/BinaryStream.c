/* Stand-in for BinaryStream.dll, the native side of GALRALIX.BinaryStream (src/GALRALIX/BinaryStream.cs).
 * ctor_BinaryStream receives the managed stream's callbacks (read, seek, position, length,
 * "has more") by value and returns a native handle holding them, through which native readers
 * (the text and hex views of the original) read the managed stream; dtor_BinaryStream frees it.
 * The BinaryStream_* functions read through the handle.
 * Build: gcc -shared -fPIC -o libBinaryStream.so BinaryStream.c */
#include <stdint.h>
#include <stdlib.h>

#define BS_EXPORT __attribute__((visibility("default")))

typedef int (*ReadHandler)(void *buffer, int size, int *read);
typedef int (*SeekHandler)(int from, int64_t offset);
typedef int64_t (*PosHandler)(void);
typedef int64_t (*LengthHandler)(void);
typedef int (*BoolHandler)(void);

/* Same field order as BinaryStream.CallBacks. */
typedef struct CallBacks
{
    ReadHandler read;
    SeekHandler seek;
    PosHandler pos;
    LengthHandler length;
    BoolHandler more;
} CallBacks;

BS_EXPORT void *ctor_BinaryStream(CallBacks cbs)
{
    CallBacks *stream = (CallBacks *)malloc(sizeof(CallBacks));
    if (stream != NULL)
    {
        *stream = cbs;
    }
    return stream;
}

BS_EXPORT void dtor_BinaryStream(void *stream)
{
    free(stream);
}

/* Reads up to size bytes at the current position; returns the count read. */
BS_EXPORT int BinaryStream_Read(void *stream, void *buffer, int size)
{
    int read = 0;
    ((CallBacks *)stream)->read(buffer, size, &read);
    return read;
}

/* from: 0 = begin, 1 = current, 2 = end; returns the new position. */
BS_EXPORT int BinaryStream_Seek(void *stream, int from, int64_t offset)
{
    return ((CallBacks *)stream)->seek(from, offset);
}

BS_EXPORT int64_t BinaryStream_Position(void *stream)
{
    return ((CallBacks *)stream)->pos();
}

BS_EXPORT int64_t BinaryStream_Length(void *stream)
{
    return ((CallBacks *)stream)->length();
}
