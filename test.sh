#!/usr/bin/env bash
# Builds everything in Aldator.slnx and runs every test: net10 test projects with `dotnet test`,
# net48 test projects (IsTestProject=false) under Mono with xunit's console runner.
set -uo pipefail
cd "$(dirname "$0")"
log=$(mktemp)
if ! dotnet build Aldator.slnx -nologo -v minimal > "$log" 2>&1; then
  grep -E "error" "$log" | sort -u; echo "build failed"; exit 1
fi
passed=0; failed=0; status=0
dotnet test Aldator.slnx --no-build -nologo 2>&1 | tee "$log"
[ "${PIPESTATUS[0]}" -eq 0 ] || status=1
while read -r f p; do failed=$((failed + f)); passed=$((passed + p)); done < <(
  sed -nE 's/.*Failed: *([0-9]+), Passed: *([0-9]+),.*/\1 \2/p' "$log")
runner=$(ls ~/.nuget/packages/xunit.runner.console/*/tools/net472/xunit.console.exe | tail -1)
# One X server for all the net48 (WinForms) tests, on the first free display from :90; -noreset keeps it
# from resetting when a test program closes its last connection (a program starting then could not open the display).
n=90; while [ -e /tmp/.X$n-lock ]; do n=$((n + 1)); done
Xvfb :$n -screen 0 1280x1024x24 -nolisten tcp -noreset >/dev/null 2>&1 & xvfb=$!
export DISPLAY=:$n; sleep 1
for dll in tests/*/bin/Debug/net48/*.Tests.dll; do
  [ -e "$dll" ] || continue
  timeout 600 mono "$runner" "$dll" -noappdomain 2>&1 | tee "$log"
  [ "${PIPESTATUS[0]}" -eq 0 ] || status=1
  # A runner that ends without its summary line counts as one failure.
  grep -qE "Total: *[0-9]+, Errors" "$log" || failed=$((failed + 1))
  while read -r t e f; do failed=$((failed + f + e)); passed=$((passed + t - f - e)); done < <(
    sed -nE 's/.*Total: *([0-9]+), Errors: *([0-9]+), Failed: *([0-9]+),.*/\1 \2 \3/p' "$log")
done
kill $xvfb 2>/dev/null
rm -f "$log"
echo "tests: $passed passed, $failed failed"
[ "$failed" -eq 0 ] && [ "$status" -eq 0 ]
