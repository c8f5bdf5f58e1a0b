#!/usr/bin/env bash
# The start: the platform API stand-in on 127.0.0.1, then the example (the 01_Start scene) against it.
# bash start.sh [USERNAME PASSWORD]: with a pair, signs that account up on the in-memory server and stores it
# as the app's login first, as a past sign-up would have.
set -euo pipefail
cd "$(dirname "$0")"
port=${STANDIN_SERVER_PORT:-8780}
export STANDIN_SERVER_URL=http://127.0.0.1:$port
export UNITY_DATA_PATH=${UNITY_DATA_PATH:-$PWD/.data}
mkdir -p "$UNITY_DATA_PATH"
dotnet build stubs/PlatformServer/PlatformServer.csproj -v q -nologo >/dev/null
dotnet build example/Example.csproj -v q -nologo >/dev/null
dotnet stubs/PlatformServer/bin/Debug/net10.0/PlatformServer.dll "$port" > "$UNITY_DATA_PATH/server.log" 2>&1 &
server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 50); do curl -s -o /dev/null "$STANDIN_SERVER_URL/api/users_groups/" && break; sleep 0.2; done
prefs="$UNITY_DATA_PATH/PlayerPrefs.json"
if [ $# -ge 2 ]; then
  python3 - "$prefs" "$1" "$2" <<'PY'
import json, os, sys
path, user, password = sys.argv[1:4]
prefs = json.load(open(path)) if os.path.exists(path) else {}
prefs.update({"username": user, "password": password})
json.dump(prefs, open(path, "w"))
PY
fi
# The server keeps its accounts in memory: the stored login's account is signed up again on each start.
read -r user password < <(python3 -c 'import json,os,sys; p=json.load(open(sys.argv[1])) if os.path.exists(sys.argv[1]) else {}; print(p.get("username") or "-", p.get("password") or "-")' "$prefs")
if [ "$user" != "-" ]; then
  curl -s -o /dev/null -X POST "$STANDIN_SERVER_URL/api/users_register/" --data-urlencode "username=$user" \
    --data-urlencode "password=$password" --data-urlencode "email=$user@example.com" -d "firstname=$user&lastname=User&group_id=2"
fi
dotnet example/bin/Debug/net10.0/Example.dll
