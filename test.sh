#!/usr/bin/env bash
# Builds the custom action and runs it under Mono as its users do, each run in a fresh folder
# that stands in for drives C: and D: (each Windows path is one name there).
set -u
cd "$(dirname "$0")"
dotnet build -nologo -v q || exit 1
exe=$PWD/bin/Debug/net48/DCOMDefaultProtocolWorkaround.exe
pass=0 fail=0
check() { if eval "$2"; then pass=$((pass + 1)); else fail=$((fail + 1)); echo "FAILED: $1"; fi; }
run() { mono "$exe" "$@" 2> err; rc=$?; tr -d '\r' < 'c:\CustomActionsLog.txt' > log; }

# Staged files, one read-only in a subfolder, replace an older install whose files are read-only,
# one of them in a subfolder.
cd "$(mktemp -d)"
mkdir -p 'D:\NSInstallTemp/sub' 'D:\NSInstall/old'
echo new > 'D:\NSInstallTemp/NSInstaller.vbs'
echo staged > 'D:\NSInstallTemp/sub/x.txt'
echo old > 'D:\NSInstall/NSInstaller.vbs'
echo old > 'D:\NSInstall/old/y.txt'
chmod a-w 'D:\NSInstallTemp/sub/x.txt' 'D:\NSInstall/NSInstaller.vbs' 'D:\NSInstall/old/y.txt'
run "a b" c
check "log has the Starting line, the exe's path and each argument on its own line" \
    '[ "$(sed "1s/.* Starting/Starting/" log)" = "$(printf "Starting %s\nArguments:\na b\nc" "$exe")" ]'
check "installed files have the staged content" \
    '[ "$(cat "D:\NSInstall/NSInstaller.vbs" "D:\NSInstall/sub/x.txt")" = "$(printf "new\nstaged")" ]'
check "no installed file is left read-only" '[ -z "$(find "D:\NSInstall" -type f ! -perm -u+w)" ]'
check "staging is removed" '[ ! -e "D:\NSInstallTemp" ]'

# Nothing staged and no folders.
cd "$(mktemp -d)"
run
check "the install folder is created" '[ -d "D:\NSInstall" ]'
check "the run fails with File Not Recognised" '[ $rc -ne 0 ] && grep -q "File Not Recognised" err'
check "the log has a Starting line and no Ending line" 'grep -q Starting log && ! grep -q Ending log'

echo "$pass passed, $fail failed"
[ $fail -eq 0 ]
