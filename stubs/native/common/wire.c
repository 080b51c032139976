/* Stand-in for the grid's native client plumbing (see wire.h). */
#include "wire.h"
#include <arpa/inet.h>
#include <netinet/in.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <unistd.h>

int wire_port(void)
{
    const char *p = getenv("SVCCLI_SERVER_PORT");
    int port = p ? atoi(p) : 0;
    return port > 0 && port < 65536 ? port : 721;
}

char *wire_b64(const unsigned char *in, size_t len, char *out)
{
    static const char t[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    size_t i, o = 0;
    if (len == 0) { strcpy(out, "-"); return out; }
    for (i = 0; i < len; i += 3) {
        unsigned v = in[i] << 16 | (i + 1 < len ? in[i + 1] << 8 : 0) | (i + 2 < len ? in[i + 2] : 0);
        out[o++] = t[v >> 18 & 63];
        out[o++] = t[v >> 12 & 63];
        out[o++] = i + 1 < len ? t[v >> 6 & 63] : '=';
        out[o++] = i + 2 < len ? t[v & 63] : '=';
    }
    out[o] = 0;
    return out;
}

int wire_call(const char *request, char *reply, size_t reply_size)
{
    struct sockaddr_in addr;
    size_t n = 0, len = strlen(request);
    int fd = socket(AF_INET, SOCK_STREAM, 0);
    if (fd < 0) return -1;
    memset(&addr, 0, sizeof addr);
    addr.sin_family = AF_INET;
    addr.sin_port = htons((unsigned short)wire_port());
    addr.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    if (connect(fd, (struct sockaddr *)&addr, sizeof addr) != 0
        || write(fd, request, len) != (ssize_t)len || write(fd, "\n", 1) != 1) {
        close(fd);
        return -1;
    }
    while (n + 1 < reply_size) {
        ssize_t r = read(fd, reply + n, 1);
        if (r <= 0) { close(fd); return -1; }
        if (reply[n] == '\n') break;
        n++;
    }
    reply[n] = 0;
    close(fd);
    return (int)n;
}
