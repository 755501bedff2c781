#!/usr/bin/env bash
cd "$(dirname "$0")/.."
dotnet build -c Release -v q -nologo || exit 1
folder=$(mktemp -d)
python3 stubs/openerp_server.py 18069 "$folder" &
trap 'kill $!; rm -rf "$folder"' EXIT
sleep 1
passed=0 failed=0
check() { if [ "$2" = "$3" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL $1: $2, expected $3"; fi; }
upload() { mono bin/Release/net48/GartaZo.exe C001 FATT "$folder/$1" "127.0.0.1:$2" -silent; echo $?; }

printf 'GartaZo\0\377\n' > "$folder/doc.pdf"
check "upload" "$(upload doc.pdf 18069)" 0
check "stored bytes" "$(cmp "$folder/doc.pdf" "$folder/C001/FATT/doc.pdf" && echo same)" same
check "missing file" "$(upload none.pdf 18069)" 252
check "nothing stored" "$(ls "$folder/C001/FATT")" doc.pdf
check "no server" "$(upload doc.pdf 18070)" 252
echo "$passed passed, $failed failed"
[ "$failed" = 0 ]
