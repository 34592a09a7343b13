/* Stand-in header: the native view of Utils.TransferStream (src/Utils/TransferStream.cs).
 * A managed stream handed to native code (ldr plug-ins, MagicDetect, ExportWrapper) arrives as a
 * pointer to this table of C function pointers; each entry takes the table's address first.
 * Read/Write/Seek/Close return 0 on success; origin of Seek: 0 = begin, 1 = current, 2 = end. */
#ifndef TRANSFER_STREAM_H
#define TRANSFER_STREAM_H

#include <stdint.h>

typedef struct TransferStream TransferStream;

struct TransferStream
{
    int (*Read)(TransferStream *self, void *buffer, int size, int *read);
    int (*Write)(TransferStream *self, const void *buffer, int size, int *written);
    int (*Seek)(TransferStream *self, int64_t offset, int origin, int64_t *position);
    int64_t (*GetLength)(TransferStream *self);
    int (*Close)(TransferStream *self);
};

#endif
