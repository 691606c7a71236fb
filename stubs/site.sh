#!/bin/bash
# A site to edit here, standing in for a hosting: Debian's pyftpdlib serves the folder over FTP on port 21
# (FtpUploader always connects to 21) to one user, and Python's HTTP server serves the folder's
# public_html at http://localhost/ on port 80, as a hosting does (both ports need root), until Ctrl-C or
# the end of the process given.
# Usage: stubs/site.sh <folder> [user] [password] [pid]
dir=$(realpath "${1:?usage: site.sh <folder> [user] [password] [pid]}")
mkdir -p "$dir/public_html"
trap 'kill $(jobs -p) 2>/dev/null; exit' INT TERM EXIT
/usr/bin/python3 -m pyftpdlib -p 21 -w -d "$dir" -u "${2:-owner}" -P "${3:-secret}" &
/usr/bin/python3 -m http.server 80 -d "$dir/public_html" &
if [ -n "$4" ]; then
	while kill -0 "$4" 2>/dev/null; do sleep 1; done
else
	wait
fi
