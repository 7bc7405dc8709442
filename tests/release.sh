#!/bin/bash
# Runs the built Publish.exe in a throwaway git repository, with a name, with none and with a
# blank one, and checks the zip it leaves. Start it from the project's root after dotnet build.
exe=$PWD/bin/Debug/net48/Publish.exe
cd "$(mktemp -d)"
git init -q -b work
echo one > a.txt; mkdir sub; echo two > sub/b.txt
cp "$OLDPWD/stubs/publish.bat" .
git add -A; git -c user.name=t -c user.email=t@t commit -qm files
id=$(git rev-parse HEAD)
pass=0 fail=0
check() { # zip name, readme.txt, arguments of the program
	rm -f *.zip
	MONO_IOMAP=all mono "$exe" "${@:3}" && [ ! -e release ] && python3 - "$1" "$2" <<'PY'
import sys, zipfile
zip = zipfile.ZipFile(sys.argv[1])
assert zip.read("readme.txt").decode() == sys.argv[2]
assert {"a.txt", "sub/b.txt", "publish.bat"} <= set(zip.namelist())
PY
	if [ $? = 0 ]; then pass=$((pass+1)); else fail=$((fail+1)); echo "FAIL: $1"; fi
}
rest=$'Aktueller Branch: work\r\nAktueller Commit: '$id$'\r\n'
check "convertron_release_v1.0_(${id:0:7}).zip" $'Name der Version: v1.0\r\n'"$rest" v1.0
check "convertron_release_${id:0:7}.zip" "$rest"
check "convertron_release_${id:0:7}.zip" "$rest" "  "
git checkout -qb feature/x; git pack-refs --all
check "convertron_release_${id:0:7}.zip" "${rest/work/feature/x}"
git checkout -q --detach
check "convertron_release_${id:0:7}.zip" "${rest/work/HEAD}"
echo "$pass passed, $fail failed"
[ $fail = 0 ]
