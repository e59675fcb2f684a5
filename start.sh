#!/usr/bin/env bash
# The start: builds, starts the game's server stand-in (stubs/RacingServer) on 127.0.0.1:8765 unless it is
# already running (it keeps running, with its state, for later starts), and runs the app on the console phone
# (stubs/Device) with its server calls pointed at that server by the http_proxy and https_proxy settings, the
# stand-in's certificate (written at its start) the one the phone trusts. Arguments go to the phone, e.g. --data DIR.
set -e
cd "$(dirname "$0")"
out=$(dotnet build ObteBex.slnx -nologo -v q 2>&1) || { echo "$out"; exit 1; }
url=http://127.0.0.1:8765
cert=stubs/RacingServer/bin/stand-in.pem
if ! curl -s -o /dev/null "$url"; then
  nohup dotnet stubs/RacingServer/bin/Debug/net10.0/RacingServer.dll --urls "$url" --cert "$cert" >/dev/null 2>&1 &
  echo "RacingServer stand-in started on $url (pid $!)"
  for _ in $(seq 50); do curl -s -o /dev/null "$url" && break; sleep 0.2; done
fi
http_proxy=$url https_proxy=$url SSL_CERT_FILE=$cert exec dotnet stubs/Device/bin/Debug/net10.0/Device.dll "$@"
