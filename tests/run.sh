#!/usr/bin/env bash
cd "$(dirname "$0")/.."
dotnet build -c Release -v q -nologo || exit 1
folder=$(mktemp -d)
export XDG_CONFIG_HOME=$folder
openssl req -x509 -newkey rsa:2048 -nodes -subj /CN=localhost -keyout "$folder/server.pem" -out "$folder/server.pem" 2>/dev/null
cert-sync --user "$folder/server.pem" >/dev/null
python3 stubs/openerp_server.py 18069 "$folder" "$folder/server.pem" &
trap 'kill $!; rm -rf "$folder"' EXIT
sleep 1
passed=0 failed=0
check() { if [ "$2" = "$3" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL $1: $2, expected $3"; fi; }
upload() { mono bin/Release/net48/GartaZo.exe C001 FATT "$folder/$1" "localhost:$2" -silent; echo $?; }

printf 'GartaZo\0\377\n' > "$folder/doc.pdf"
check "upload" "$(upload doc.pdf 18069)" 0
check "stored bytes" "$(cmp "$folder/doc.pdf" "$folder/C001/FATT/doc.pdf" && echo same)" same
check "missing file" "$(upload none.pdf 18069)" 252
check "no server" "$(upload doc.pdf 18070)" 252
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
