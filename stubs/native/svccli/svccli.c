/* Stand-in for the grid's native service client library (libsydavan_svccli.so): the Sosslib_* calls of
   the IG bootstrapper and the PowerShell cmdlets (Sydavan.Powershell.Management), answered by the StateServer stand-in. */
#include "wire.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* Returns 1 when the library is ready. It only needs the server's port, which has a default. */
int Sosslib_init(void)
{
    return wire_port() > 0 ? 1 : 0;
}

/* Writes the message to the service log: the server's log when it is running, and always stderr. */
void Sosslib_log(const char *message)
{
    size_t len;
    char *request, reply[64];
    if (message == NULL) return;
    fprintf(stderr, "%s\n", message);
    len = strlen(message);
    request = malloc(4 * ((len + 2) / 3) + 8);
    if (request == NULL) return;
    strcpy(request, "LOG ");
    wire_b64((const unsigned char *)message, len, request + 4);
    wire_call(request, reply, sizeof reply);
    free(request);
}

/* Fills data[1024] with each partition's host as an IPv4 number. Returns 1, or -1 when the server
   cannot be reached, or -2 when its answer is not a region map. */
int Sosslib_get_regionmap(unsigned int *data)
{
    static char reply[1024 * 12 + 16];
    char *p, *end;
    int i;
    if (wire_call("REGIONMAP", reply, sizeof reply) < 0) return -1;
    if (strncmp(reply, "OK ", 3) != 0) return -2;
    p = reply + 3;
    for (i = 0; i < 1024; i++) {
        data[i] = (unsigned int)strtoul(p, &end, 10);
        if (end == p) return -2;
        p = end;
    }
    return 1;
}
