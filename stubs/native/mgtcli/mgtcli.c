/* Stand-in for the grid's native management client library (libsydavan_mgtcli.so): the Climgt_* calls
   that Sydavan.ClientMgt reaches, answered by the StateServer stand-in (MGT_* commands,
   stubs/StateServer/Commands/MgtCommands.cs). The structs follow Sydavan.ClientMgt's __Internal layouts (x64, ULONG
   as 32 bits). This machine is the one host. GeoServer (remote stores, store access, client
   configuration) is licence-gated: the licence server always refuses it. */
#include "wire.h"
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* Status codes (020: StateServerErrors, mgt_cli_StatusReturns; MGTI_ERR sub-codes). */
#define STAT_GOOD 1
#define STAT_READDATA 2
#define ERR_CANT_OPEN -1
#define ERR_BAD_ARGS -5
#define ERR_CANT_COMPLETE -4
#define ERR_LICENSE -12
#define ERR_NOT_FOUND -13
#define ERR_NONEXIST -20
#define SUB_BR_NOT_IN_PROGRESS 66
#define THIS_HOST 2130706433u /* 127.0.0.1 */
#define ALL_HOSTS 0xFFFFFFFFu

typedef struct {
    uint32_t status, cur_nhosts, cur_nobj, cur_npart;
    uint64_t cur_objmem;
    uint32_t read_rate, update_rate, create_rate, delete_rate, ntimed_obj, nuntimed_obj, max_timeout, post_rate, smi_rate;
    char geos_local_name[80];
    char pad[4];
} MGTI_STOR_INFO;

typedef struct {
    uint32_t host_id;
    uint8_t is_local, reserved_s0;
    uint16_t reserved_s1;
    uint32_t status;
} MGTI_HOST_STAT;

typedef struct {
    uint32_t host_id, net_interface, subnet_mask, disc_id, int_port, svr_port, disc_port, status;
    uint8_t is_local, not_ready, sess_svr_only, accept_ssl;
    uint16_t max_licensed_sul, max_remcli;
    uint32_t licensekey[8];
    uint32_t maintdate, keydate, lic_major_version;
    uint16_t lic_minor_version, build_ver;
    uint8_t lic_geoserver, query_index_mode, lic_hserver, auto_npf;
    uint32_t gateway_IP, ssl_svr_port, ssl_mgt_port, max_licensed_nhosts;
    uint8_t max_replicas, gce_enabled, no_grace_period, net_perf_factor;
    uint32_t max_store_memory;
    uint8_t auto_join, startup_delay, flags, lcl_sul;
    uint32_t num_if;
    uint32_t host_if_list[254];
    uint32_t cur_nobj;
    uint64_t cur_objmem;
    uint32_t create_rate, read_rate, update_rate, delete_rate, ntimed_obj, nuntimed_obj, max_timeout, server_ver, max_mem, max_cache;
    uint16_t compat_ver;
    uint8_t mgtpk_enabled, lock_timeout;
    uint16_t max_event_tries;
    uint32_t factory_param;
    uint8_t lru_threshold, repl_threshold;
    uint32_t max_client_cache, event_ip, keypair_time, mgt_time, update_time;
    uint8_t use_multicast, hash_tbl_factor;
    uint16_t nsul_in_use;
    uint32_t num_peers;
    uint32_t peer_ip[256];
    char geos_local_name[80];
} MGTI_HOST_INFO;

typedef struct { char app_name[281]; int32_t app_name_len, app_id; } CLIMGT_APPNAME_DESCR;

typedef struct {
    char app_name[281];
    uint32_t app_name_len, app_id, count, min, max, reserved, reserved1;
    uint64_t bytes, reserved2;
} CLIMGT_APPNAME_DESCR_EXT;

typedef struct {
    int32_t app_id_type;
    const char *papp_name, *pdir_path, *pfile_id;
    uint8_t use_max_file_len;
    uint64_t max_file_len;
    uint8_t overwrite;
} CLIMGT_BR_ARGS;

typedef struct {
    uint64_t num_files_successful, num_user_objs_successful, num_name_objs_successful, num_depy_objs_successful,
        num_user_objs_skipped, num_name_objs_skipped, num_depy_objs_skipped;
    int32_t status;
    uint64_t num_files_failed, num_objs_successful, num_objs_failed, num_objs_skipped;
    char dir_path[128], file_id[128];
    uint8_t is_backup;
    uint32_t host_id, app_id;
    uint8_t use_max_file_len;
    uint64_t max_file_len;
    uint8_t overwrite;
} CLIMGT_BR_STATS;

typedef struct {
    uint8_t is_operation_in_progress, is_operation_in_progress_mine;
    CLIMGT_BR_STATS in_progress_stats;
    uint8_t has_mine_completed;
    int32_t my_return_value;
    CLIMGT_BR_STATS my_completed_stats;
} CLIMGT_BR_POLL_RESULTS;

typedef struct { uint8_t status; uint32_t host_id, reserved, reserved1; } MGTI_HMP_STATUS;

_Static_assert(sizeof(MGTI_STOR_INFO) == 144, "MGTI_STOR_INFO");
_Static_assert(sizeof(MGTI_HOST_STAT) == 12, "MGTI_HOST_STAT");
_Static_assert(sizeof(MGTI_HOST_INFO) == 2344, "MGTI_HOST_INFO");
_Static_assert(sizeof(CLIMGT_APPNAME_DESCR) == 292, "CLIMGT_APPNAME_DESCR");
_Static_assert(sizeof(CLIMGT_APPNAME_DESCR_EXT) == 328, "CLIMGT_APPNAME_DESCR_EXT");
_Static_assert(sizeof(CLIMGT_BR_ARGS) == 56, "CLIMGT_BR_ARGS");
_Static_assert(sizeof(CLIMGT_BR_STATS) == 384, "CLIMGT_BR_STATS");
_Static_assert(sizeof(CLIMGT_BR_POLL_RESULTS) == 784, "CLIMGT_BR_POLL_RESULTS");
_Static_assert(sizeof(MGTI_HMP_STATUS) == 16, "MGTI_HMP_STATUS");

static __thread int last_errval;
static __thread char *appnames;      /* reply of the last MGT_APPNAMES, for get_appname_data(_ext) */
static __thread uint32_t appnames_count;

/* One request to the server. Returns the reply (malloc'd, caller frees) or NULL when it can't be reached. */
static char *call(const char *request, size_t reply_size)
{
    char *reply = malloc(reply_size);
    if (reply == NULL) return NULL;
    if (wire_call(request, reply, reply_size) < 0) { free(reply); return NULL; }
    return reply;
}

/* Maps a reply's status to a return code: OK → 1; "NotFound" → ERR_NONEXIST; "Refused" → ERR_LICENSE;
   "Fail code sub" → code, with sub as the last error value. */
static int status_of(const char *reply)
{
    if (reply == NULL) return ERR_CANT_OPEN;
    if (strncmp(reply, "OK", 2) == 0 && (reply[2] == 0 || reply[2] == ' ')) return STAT_GOOD;
    if (strcmp(reply, "NotFound") == 0) return ERR_NONEXIST;
    if (strcmp(reply, "Refused") == 0) return ERR_LICENSE;
    if (strncmp(reply, "Fail ", 5) == 0) {
        int code = ERR_CANT_COMPLETE, sub = 0;
        sscanf(reply + 5, "%d %d", &code, &sub);
        last_errval = sub;
        return code;
    }
    return ERR_CANT_COMPLETE;
}

static int simple(const char *request)
{
    char *reply = call(request, 256);
    int rc = status_of(reply);
    free(reply);
    return rc;
}

static size_t b64_decode(const char *in, size_t in_len, char *out, size_t out_size)
{
    size_t i, o = 0;
    unsigned v = 0;
    int bits = 0;
    for (i = 0; i < in_len && in[i] != '=' && in[i] != '-'; i++) {
        const char *t = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
        const char *p = strchr(t, in[i]);
        if (p == NULL || *p == 0) break;
        v = v << 6 | (unsigned)(p - t);
        bits += 6;
        if (bits >= 8) {
            bits -= 8;
            if (o + 1 < out_size) out[o++] = (char)(v >> bits & 0xFF);
        }
    }
    if (out_size > 0) out[o] = 0;
    return o;
}

/* The value of "name=value" among the reply's tokens, or NULL. */
static const char *field(const char *reply, const char *name)
{
    size_t n = strlen(name);
    const char *p = reply;
    while ((p = strstr(p, name)) != NULL) {
        if ((p == reply || p[-1] == ' ') && p[n] == '=') return p + n + 1;
        p += n;
    }
    return NULL;
}

static uint64_t num(const char *reply, const char *name)
{
    const char *v = field(reply, name);
    return v ? strtoull(v, NULL, 10) : 0;
}

/* Reads a comma-separated list of numbers into out[max]; returns how many. */
static uint32_t nums(const char *reply, const char *name, uint32_t *out, uint32_t max)
{
    const char *v = field(reply, name);
    uint32_t n = 0;
    char *end;
    if (v == NULL || *v == '-') return 0;
    while (n < max) {
        out[n++] = (uint32_t)strtoul(v, &end, 10);
        if (*end != ',') break;
        v = end + 1;
    }
    return n;
}

static void text(const char *reply, const char *name, char *out, size_t size)
{
    const char *v = field(reply, name);
    const char *e;
    if (v == NULL) { out[0] = 0; return; }
    e = strchr(v, ' ');
    b64_decode(v, e ? (size_t)(e - v) : strlen(v), out, size);
}

int Climgt_init(void) { return wire_port() > 0 ? STAT_GOOD : ERR_CANT_OPEN; }
void Climgt_request_close(uint32_t is_req) { (void)is_req; }
uint32_t Climgt_get_version(void) { return 0x00070000u; }
int Climgt_get_last_errval(void) { return last_errval; }

int Climgt_set_retry_params(int ntries, int retry_wait)
{
    return ntries >= 1 && ntries <= 10 && retry_wait >= 0 && retry_wait <= 30 ? STAT_GOOD : ERR_BAD_ARGS;
}

int Climgt_get_storinfo(MGTI_STOR_INFO *p)
{
    char *reply = call("MGT_STORE", 1024);
    int rc = status_of(reply);
    if (rc > 0) {
        p->status = (uint32_t)num(reply, "status");
        p->cur_nhosts = (uint32_t)num(reply, "nhosts");
        p->cur_nobj = (uint32_t)num(reply, "nobj");
        p->cur_npart = (uint32_t)num(reply, "npart");
        p->cur_objmem = num(reply, "objmem");
        p->read_rate = (uint32_t)num(reply, "reads");
        p->update_rate = (uint32_t)num(reply, "updates");
        p->create_rate = (uint32_t)num(reply, "creates");
        p->delete_rate = (uint32_t)num(reply, "deletes");
        p->ntimed_obj = (uint32_t)num(reply, "ntimed");
        p->nuntimed_obj = (uint32_t)num(reply, "nuntimed");
        p->max_timeout = (uint32_t)num(reply, "maxtimeout");
        p->post_rate = (uint32_t)num(reply, "posts");
        p->smi_rate = (uint32_t)num(reply, "smis");
        text(reply, "geos_local_name", p->geos_local_name, sizeof p->geos_local_name);
    }
    free(reply);
    return rc;
}

/* Fills the host list; returns the number of hosts. */
int Climgt_get_hostlist(MGTI_HOST_STAT *list, uint32_t listsz)
{
    char *reply = call("MGT_HOSTS", 64 * 256);
    int rc = status_of(reply), n = 0;
    if (rc > 0) {
        char *p = reply + 2, *end;
        while (*p == ' ' && (uint32_t)n < listsz) {
            unsigned long id = strtoul(p + 1, &end, 10), status, local;
            status = strtoul(end + 1, &end, 10);
            local = strtoul(end + 1, &end, 10);
            memset(&list[n], 0, sizeof list[n]);
            list[n].host_id = (uint32_t)id;
            list[n].status = (uint32_t)status;
            list[n].is_local = (uint8_t)local;
            n++;
            p = end;
        }
        rc = n;
    }
    free(reply);
    return rc;
}

int Climgt_get_hostinfo(uint32_t host_id, MGTI_HOST_INFO *p)
{
    char request[64], *reply;
    int rc;
    snprintf(request, sizeof request, "MGT_HOSTINFO %u", host_id);
    reply = call(request, 16384);
    rc = status_of(reply);
    if (rc > 0) {
        memset(p, 0, sizeof *p);
        p->host_id = (uint32_t)num(reply, "host_id");
        p->net_interface = (uint32_t)num(reply, "net_interface");
        p->subnet_mask = (uint32_t)num(reply, "subnet_mask");
        p->disc_id = (uint32_t)num(reply, "disc_id");
        p->int_port = (uint32_t)num(reply, "int_port");
        p->svr_port = (uint32_t)num(reply, "svr_port");
        p->disc_port = (uint32_t)num(reply, "disc_port");
        p->status = (uint32_t)num(reply, "status");
        p->is_local = (uint8_t)num(reply, "is_local");
        p->accept_ssl = (uint8_t)num(reply, "accept_ssl");
        nums(reply, "licensekey", p->licensekey, 8);
        p->maintdate = (uint32_t)num(reply, "maintdate");
        p->keydate = (uint32_t)num(reply, "keydate");
        p->gateway_IP = (uint32_t)num(reply, "gateway_IP");
        p->ssl_svr_port = (uint32_t)num(reply, "ssl_svr_port");
        p->ssl_mgt_port = (uint32_t)num(reply, "ssl_mgt_port");
        p->max_store_memory = (uint32_t)num(reply, "max_store_memory");
        p->auto_join = (uint8_t)num(reply, "auto_join");
        p->num_if = nums(reply, "host_if_list", p->host_if_list, 254);
        p->cur_nobj = (uint32_t)num(reply, "cur_nobj");
        p->cur_objmem = num(reply, "cur_objmem");
        p->create_rate = (uint32_t)num(reply, "create_rate");
        p->read_rate = (uint32_t)num(reply, "read_rate");
        p->update_rate = (uint32_t)num(reply, "update_rate");
        p->delete_rate = (uint32_t)num(reply, "delete_rate");
        p->server_ver = (uint32_t)num(reply, "server_ver");
        p->event_ip = (uint32_t)num(reply, "event_ip");
        p->use_multicast = (uint8_t)num(reply, "use_multicast");
        p->num_peers = nums(reply, "peer_ip", p->peer_ip, 256);
        text(reply, "geos_local_name", p->geos_local_name, sizeof p->geos_local_name);
    }
    free(reply);
    return rc;
}

static void put_list(char *out, const char *name, const uint32_t *v, uint32_t n)
{
    uint32_t i;
    out += strlen(out);
    out += sprintf(out, " %s=", name);
    if (n == 0) strcpy(out, "-");
    for (i = 0; i < n; i++) out += sprintf(out, i ? ",%u" : "%u", v[i]);
}

/* Writes the settable parameters of a host. */
int Climgt_set_hostinfo(const MGTI_HOST_INFO *p)
{
    char *request = malloc(8192), name[4 * sizeof p->geos_local_name + 8];
    int rc;
    if (request == NULL) return ERR_CANT_COMPLETE;
    sprintf(request, "MGT_SETHOST %u net_interface=%u subnet_mask=%u disc_id=%u int_port=%u svr_port=%u disc_port=%u"
            " accept_ssl=%u gateway_IP=%u ssl_svr_port=%u ssl_mgt_port=%u max_store_memory=%u auto_join=%u use_multicast=%u",
            p->host_id, p->net_interface, p->subnet_mask, p->disc_id, p->int_port, p->svr_port, p->disc_port,
            p->accept_ssl, p->gateway_IP, p->ssl_svr_port, p->ssl_mgt_port, p->max_store_memory, p->auto_join, p->use_multicast);
    put_list(request, "licensekey", p->licensekey, 8);
    put_list(request, "peer_ip", p->peer_ip, p->num_peers > 256 ? 256 : p->num_peers);
    sprintf(request + strlen(request), " geos_local_name=%s",
            wire_b64((const unsigned char *)p->geos_local_name, strnlen(p->geos_local_name, sizeof p->geos_local_name), name));
    rc = simple(request);
    free(request);
    return rc;
}

int Climgt_cmd_host(uint32_t host_id, uint32_t host_cmd)
{
    char request[64];
    snprintf(request, sizeof request, "MGT_CMDHOST %u %u", host_id, host_cmd);
    return simple(request);
}

/* Waits (at most a few seconds on the server) for a change of the host's status. */
int Climgt_await_host_change(uint32_t host_id)
{
    char request[64];
    int rc;
    snprintf(request, sizeof request, "MGT_AWAIT %u", host_id);
    rc = simple(request);
    if (rc == ERR_CANT_OPEN) sleep(1);
    return rc;
}

int Climgt_clear_store(void) { return simple("MGT_CLEAR"); }
int Climgt_test_store(void) { return simple("MGT_TEST"); }

static int fetch_appnames(uint32_t *pnum_names)
{
    char *reply = call("MGT_APPNAMES", 4 << 20);
    int rc = status_of(reply);
    free(appnames);
    appnames = NULL;
    appnames_count = 0;
    if (rc > 0) {
        const char *p = reply + 2;
        while ((p = strchr(p, ' ')) != NULL) { appnames_count++; p++; }
        appnames_count /= 6;
        appnames = reply;
        *pnum_names = appnames_count;
        return STAT_GOOD;
    }
    free(reply);
    *pnum_names = 0;
    return rc;
}

/* The i-th entry of the fetched list: appId name count min max bytes. */
static int appname_entry(uint32_t i, uint32_t *app_id, char *name, size_t name_size, uint32_t *v4, uint64_t *bytes)
{
    const char *p = appnames + 2, *e;
    uint32_t k;
    char *end;
    for (k = 0; k < i * 6; k++) p = strchr(p + 1, ' ');
    *app_id = (uint32_t)strtoul(p + 1, &end, 10);
    e = strchr(end + 1, ' ');
    b64_decode(end + 1, (size_t)(e - end - 1), name, name_size);
    v4[0] = (uint32_t)strtoul(e + 1, &end, 10);
    v4[1] = (uint32_t)strtoul(end + 1, &end, 10);
    v4[2] = (uint32_t)strtoul(end + 1, &end, 10);
    *bytes = strtoull(end + 1, &end, 10);
    return (int)strlen(name);
}

int Climgt_read_appname_list(uint32_t *pnum_names) { return fetch_appnames(pnum_names); }
int Climgt_read_appname_list_ext(uint32_t *pnum_names) { return fetch_appnames(pnum_names); }

int Climgt_get_appname_data(CLIMGT_APPNAME_DESCR *list, uint32_t num_names)
{
    uint32_t i, app_id, v[3];
    uint64_t bytes;
    if (appnames == NULL) return ERR_BAD_ARGS;
    for (i = 0; i < num_names && i < appnames_count; i++) {
        memset(&list[i], 0, sizeof list[i]);
        list[i].app_name_len = appname_entry(i, &app_id, list[i].app_name, sizeof list[i].app_name, v, &bytes);
        list[i].app_id = (int32_t)app_id;
    }
    return STAT_GOOD;
}

int Climgt_get_appname_data_ext(CLIMGT_APPNAME_DESCR_EXT *list, uint32_t num_names)
{
    uint32_t i, v[3];
    if (appnames == NULL) return ERR_BAD_ARGS;
    for (i = 0; i < num_names && i < appnames_count; i++) {
        memset(&list[i], 0, sizeof list[i]);
        list[i].app_name_len = (uint32_t)appname_entry(i, &list[i].app_id, list[i].app_name, sizeof list[i].app_name, v, &list[i].bytes);
        list[i].count = v[0];
        list[i].min = v[1];
        list[i].max = v[2];
    }
    return STAT_GOOD;
}

/* Heat map: each partition's host, from the grid's region map. */
int Climgt_get_hmp_status(MGTI_HMP_STATUS *list)
{
    char *reply = call("REGIONMAP", 1024 * 12 + 16), *p, *end;
    int rc = status_of(reply), i;
    if (rc > 0) {
        p = reply + 2;
        for (i = 0; i < 1024; i++) {
            memset(&list[i], 0, sizeof list[i]);
            list[i].host_id = (uint32_t)strtoul(p, &end, 10);
            list[i].status = 1; /* Idle */
            p = end;
        }
    }
    free(reply);
    return rc;
}

/* Remote clients connected to this host: the grid stand-in has none. */
int Climgt_get_remcli_list(uint32_t *prpy_len) { *prpy_len = 0; return STAT_GOOD; }
int Climgt_get_read_data(char *pdata, uint32_t len) { (void)pdata; return len == 0 ? STAT_GOOD : ERR_BAD_ARGS; }
int Climgt_flush_read_data(void) { return STAT_GOOD; }

static void put_text(char *out, const char *s)
{
    char tmp[1024];
    size_t n = s ? strnlen(s, 300) : 0; /* app name, directory and file id are shorter (Sydavan.ClientMgt checks them) */
    sprintf(out + strlen(out), " %s", wire_b64((const unsigned char *)(s ? s : ""), n, tmp));
}

int Climgt_br_start_backup(const CLIMGT_BR_ARGS *a)
{
    char request[2048];
    snprintf(request, sizeof request, "MGT_BACKUP %d %d %llu", (int)getpid(), a->app_id_type,
             a->use_max_file_len ? (unsigned long long)a->max_file_len : 0ull);
    put_text(request, a->papp_name);
    put_text(request, a->pdir_path);
    put_text(request, a->pfile_id);
    return simple(request);
}

int Climgt_br_start_restore(const CLIMGT_BR_ARGS *a)
{
    char request[2048];
    snprintf(request, sizeof request, "MGT_RESTORE %d %d %d", (int)getpid(), a->app_id_type, a->overwrite ? 1 : 0);
    put_text(request, a->papp_name);
    put_text(request, a->pdir_path);
    put_text(request, a->pfile_id);
    return simple(request);
}

static void br_stats(const char *reply, const char *prefix, CLIMGT_BR_STATS *s)
{
    char name[64];
#define F(x) (snprintf(name, sizeof name, "%s%s", prefix, x), num(reply, name))
    memset(s, 0, sizeof *s);
    s->is_backup = (uint8_t)F("backup");
    s->status = (int32_t)F("status");
    s->app_id = (uint32_t)F("app_id");
    s->host_id = THIS_HOST;
    s->num_objs_successful = F("objs_ok");
    s->num_objs_failed = F("objs_failed");
    s->num_objs_skipped = F("objs_skipped");
    s->num_files_successful = F("files_ok");
    s->num_files_failed = F("files_failed");
    snprintf(name, sizeof name, "%sdir", prefix);
    text(reply, name, s->dir_path, sizeof s->dir_path);
    snprintf(name, sizeof name, "%sfile", prefix);
    text(reply, name, s->file_id, sizeof s->file_id);
#undef F
}

int Climgt_br_poll(CLIMGT_BR_POLL_RESULTS *r)
{
    char request[64], *reply;
    int rc;
    snprintf(request, sizeof request, "MGT_BRPOLL %d", (int)getpid());
    reply = call(request, 4096);
    rc = status_of(reply);
    if (rc > 0) {
        memset(r, 0, sizeof *r);
        r->is_operation_in_progress = (uint8_t)num(reply, "inprogress");
        r->is_operation_in_progress_mine = (uint8_t)num(reply, "mine");
        br_stats(reply, "cur_", &r->in_progress_stats);
        r->has_mine_completed = (uint8_t)num(reply, "completed");
        r->my_return_value = (int32_t)num(reply, "ret");
        br_stats(reply, "done_", &r->my_completed_stats);
    }
    free(reply);
    return rc;
}

int Climgt_br_cancel(int32_t *pstatus)
{
    char *reply = call("MGT_BRCANCEL", 256);
    int rc = status_of(reply);
    if (rc > 0) *pstatus = (int32_t)num(reply, "status");
    free(reply);
    return rc;
}

/* GeoServer: remote stores, gateways, store access and the client configuration need its licence. */
static int geoserver(void) { return simple("LICENCE GeoServer"); }

int Climgt_get_client_info(void *p) { (void)p; return geoserver(); }
int Climgt_get_client_stats(void *p) { (void)p; return geoserver(); }
/* The remote client configuration (020: MGTI_DEF_REM_CLIENT_NAME) is kept only on a remote client; this
   machine is a host of the store, so it has none. */
static int remote_client_config(const char *name) { return name != NULL && strcmp(name, "__SYDAVAN_remote_client_access") == 0; }

int Climgt_get_remstore_info(const char *name, void *p) { (void)p; return remote_client_config(name) ? ERR_NOT_FOUND : geoserver(); }
int Climgt_get_remstore_info_ex(const char *name, void *p, void *s) { (void)p; (void)s; return remote_client_config(name) ? ERR_NOT_FOUND : geoserver(); }
int Climgt_set_remstore_info(const char *name, void *p, uint8_t remove) { (void)name; (void)p; (void)remove; return geoserver(); }
int Climgt_set_remstore_info_ex(const char *name, void *p, void *s, uint8_t remove) { (void)name; (void)p; (void)s; (void)remove; return geoserver(); }
int Climgt_get_remstore_stats(const char *name, void *p) { (void)name; (void)p; return geoserver(); }
int Climgt_set_gateway_info(const char *name, void *p, uint8_t remove) { (void)name; (void)p; (void)remove; return geoserver(); }
int Climgt_cli_cmd(uint32_t cmd, const char *name) { (void)cmd; (void)name; return geoserver(); }
int Climgt_get_store_acc_info(void *p) { (void)p; return geoserver(); }
int Climgt_set_store_acc_info(const char *name, void *p, uint8_t op) { (void)name; (void)p; (void)op; return geoserver(); }
