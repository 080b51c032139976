/* Stand-in for the grid's native client plumbing: one request line to the StateServer stand-in and
   its reply line (stubs/StateServer/PROTOCOL.md). Shared by the libsydavan_*.so stand-ins. */
#ifndef SYDAVAN_WIRE_H
#define SYDAVAN_WIRE_H
#include <stddef.h>

/* The server's port: SVCCLI_SERVER_PORT, else 721. */
int wire_port(void);
/* Base64 of len bytes into out (size >= 4*((len+2)/3)+1); "-" for no bytes. Returns out. */
char *wire_b64(const unsigned char *in, size_t len, char *out);
/* Sends one request line (without "\n") and reads the reply line into reply (NUL-terminated, no "\n").
   Returns the reply length, or -1 when the server cannot be reached. */
int wire_call(const char *request, char *reply, size_t reply_size);
#endif
