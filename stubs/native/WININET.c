/* Stand-in for the WININET functions that FtpUploader calls, built as libWININET.so beside Adminka.dll:
   real FTP to the server and port given, through libcurl, passive when INTERNET_FLAG_PASSIVE is set.
   A failure leaves its error code in errno, which Mono reads as the last Win32 error: 12014 for a
   refused login, 12007 or 12029 when the server can't be reached, 12002 on a timeout and 12003 for a
   command the server refused. A file opened for reading is fetched; one opened for writing is
   gathered and sent when its handle is closed. */
#include <curl/curl.h>
#include <ctype.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define GENERIC_WRITE 0x40000000u
#define INTERNET_FLAG_PASSIVE 0x08000000u

enum { CHECK, FETCH, SEND };

typedef struct handle {
	CURL *curl;                 /* a connection */
	char server[512], *user, *password, cwd[1024];
	int passive;
	struct handle *connection;  /* a file: its connection, path and gathered content */
	char path[1024];
	int writing;
	char *data;
	size_t size, sent;
} handle;

static size_t discard(char *data, size_t size, size_t count, void *file)
{
	return size * count;
}

static size_t supply(char *buffer, size_t size, size_t count, void *file)
{
	handle *f = file;
	size_t n = f->size - f->sent < size * count ? f->size - f->sent : size * count;
	memcpy(buffer, f->data + f->sent, n);
	f->sent += n;
	return n;
}

/* A path relative to the connection's current directory, made absolute. */
static void resolve(handle *c, const char *name, char *path)
{
	if (name[0] == '/')
		snprintf(path, 1024, "%s", name);
	else
		snprintf(path, 1024, "%s/%s", strcmp(c->cwd, "/") ? c->cwd : "", name);
}

/* One FTP exchange on the connection: a login check or a folder (CHECK), a command, a fetch or a send. */
static int run(handle *c, const char *path, const char *command, int mode, handle *file)
{
	char url[4096];
	int n = snprintf(url, sizeof url, "%s/", c->server);
	if (path && strcmp(path, "/")) {
		n += snprintf(url + n, sizeof url - n, "%%2F");
		for (const unsigned char *p = (const unsigned char *)path + 1; *p && n < (int)sizeof url - 4; p++)
			n += snprintf(url + n, sizeof url - n, strchr("/-._~", *p) || isalnum(*p) ? "%c" : "%%%02X", *p);
		if (mode == CHECK)
			snprintf(url + n, sizeof url - n, "/");
	}
	curl_easy_reset(c->curl);
	curl_easy_setopt(c->curl, CURLOPT_URL, url);
	curl_easy_setopt(c->curl, CURLOPT_USERNAME, c->user);
	curl_easy_setopt(c->curl, CURLOPT_PASSWORD, c->password);
	curl_easy_setopt(c->curl, CURLOPT_CONNECTTIMEOUT, 20L);
	if (!c->passive)
		curl_easy_setopt(c->curl, CURLOPT_FTPPORT, "-");
	struct curl_slist *commands = command ? curl_slist_append(NULL, command) : NULL;
	curl_easy_setopt(c->curl, CURLOPT_QUOTE, commands);
	if (mode == CHECK)
		curl_easy_setopt(c->curl, CURLOPT_NOBODY, 1L);
	else if (mode == FETCH)
		curl_easy_setopt(c->curl, CURLOPT_WRITEFUNCTION, discard);
	else {
		curl_easy_setopt(c->curl, CURLOPT_UPLOAD, 1L);
		curl_easy_setopt(c->curl, CURLOPT_READFUNCTION, supply);
		curl_easy_setopt(c->curl, CURLOPT_READDATA, file);
		curl_easy_setopt(c->curl, CURLOPT_INFILESIZE_LARGE, (curl_off_t)file->size);
	}
	CURLcode result = curl_easy_perform(c->curl);
	curl_slist_free_all(commands);
	errno = result == CURLE_OK ? 0
		: result == CURLE_LOGIN_DENIED ? 12014
		: result == CURLE_COULDNT_RESOLVE_HOST ? 12007
		: result == CURLE_COULDNT_CONNECT ? 12029
		: result == CURLE_OPERATION_TIMEDOUT ? 12002 : 12003;
	return result == CURLE_OK;
}

int InternetCloseHandle(handle *h);

void *InternetOpen(const char *agent, int accessType, const char *proxy, const char *proxyBypass, int flags)
{
	return calloc(1, sizeof(handle));
}

void *InternetConnect(void *session, const char *server, unsigned port, const char *user, const char *password,
	int service, unsigned flags, int context)
{
	handle *c = calloc(1, sizeof *c);
	c->curl = curl_easy_init();
	snprintf(c->server, sizeof c->server, "ftp://%s:%u", server, port);
	c->user = strdup(user ? user : "anonymous");
	c->password = strdup(password ? password : "");
	c->passive = (flags & INTERNET_FLAG_PASSIVE) != 0;
	strcpy(c->cwd, "/");
	if (run(c, NULL, NULL, CHECK, NULL))
		return c;
	int error = errno;
	InternetCloseHandle(c);
	errno = error;
	return NULL;
}

void *FtpOpenFile(handle *c, const char *name, unsigned access, unsigned flags, int context)
{
	handle *f = calloc(1, sizeof *f);
	f->connection = c;
	resolve(c, name, f->path);
	f->writing = (access & GENERIC_WRITE) != 0;
	if (f->writing || run(c, f->path, NULL, FETCH, f))
		return f;
	int error = errno;
	free(f);
	errno = error;
	return NULL;
}

int InternetWriteFile(handle *f, const char *buffer, int count, int *written)
{
	f->data = realloc(f->data, f->size + count);
	memcpy(f->data + f->size, buffer, count);
	f->size += count;
	*written = count;
	return 1;
}

int FtpSetCurrentDirectory(handle *c, const char *name)
{
	char path[1024];
	resolve(c, name, path);
	if (!run(c, path, NULL, CHECK, NULL))
		return 0;
	strcpy(c->cwd, path);
	return 1;
}

static int command(handle *c, const char *verb, const char *name)
{
	char path[1024], line[1100];
	resolve(c, name, path);
	snprintf(line, sizeof line, "%s %s", verb, path);
	return run(c, NULL, line, CHECK, NULL);
}

int FtpCreateDirectory(handle *c, const char *name)
{
	return command(c, "MKD", name);
}

int FtpDeleteFile(handle *c, const char *name)
{
	return command(c, "DELE", name);
}

int InternetCloseHandle(handle *h)
{
	if (!h)
		return 0;
	int ok = h->connection && h->writing ? run(h->connection, h->path, NULL, SEND, h) : 1;
	int error = errno;
	if (h->curl)
		curl_easy_cleanup(h->curl);
	free(h->user);
	free(h->password);
	free(h->data);
	free(h);
	errno = error;
	return ok;
}
