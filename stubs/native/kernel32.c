/* Stand-in for the kernel32 functions that Adminka calls, built as libkernel32.so beside Adminka.dll;
   Adminka.dll.config maps kernel32.dll to it. FormatMessage gives the text of the WININET error codes
   that the WININET stand-in leaves, in a buffer of UTF-16 that the caller frees. CreateActCtx refuses:
   there are no activation contexts here. */
#include <errno.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

#define ERROR_NOT_SUPPORTED 50
#define ERROR_MR_MID_NOT_FOUND 317

static const struct { int code; const char *text; } messages[] = {
	{ 12002, "The operation timed out" },
	{ 12003, "An extended error was returned from the server" },
	{ 12007, "The server name or address could not be resolved" },
	{ 12014, "The password was not allowed" },
	{ 12029, "A connection with the server could not be established" },
};

int FormatMessage(int flags, void *source, int messageId, int languageId, uint16_t **buffer, int size, void *arguments)
{
	for (size_t i = 0; i < sizeof messages / sizeof *messages; i++)
		if (messages[i].code == messageId) {
			const char *text = messages[i].text;
			size_t length = strlen(text);
			uint16_t *message = malloc((length + 3) * sizeof *message);
			for (size_t c = 0; c < length; c++)
				message[c] = (unsigned char)text[c];
			message[length] = '\r';
			message[length + 1] = '\n';
			message[length + 2] = 0;
			*buffer = message;
			return (int)length + 2;
		}
	errno = ERROR_MR_MID_NOT_FOUND;
	return 0;
}

void *CreateActCtx(void *actctx)
{
	errno = ERROR_NOT_SUPPORTED;
	return (void *)-1;
}
