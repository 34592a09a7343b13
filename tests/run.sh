#!/usr/bin/env bash
# Builds the program and its tests, then runs each test class in a test host process of its own:
# every class sets the program up as its start does (one main window, one open case at a time),
# so classes don't meet each other's windows, cases or settings.
set -u
cd "$(dirname "$0")/.."
export MONO_IOMAP=all MSBUILDDISABLENODEREUSE=1
project=tests/GALRALIX.Tests/GALRALIX.Tests.csproj
dotnet build "$project" -v q -clp:NoSummary || exit 1
passed=0; failed=0
for file in tests/GALRALIX.Tests/*Tests.cs; do
  class=$(basename "$file" .cs)
  output=$(timeout 900 dotnet test "$project" --no-build --filter "FullyQualifiedName~GALRALIX.Tests.$class." 2>&1)
  status=$?
  echo "$output" | grep -E '^\s+Failed |Error Message|Assert|Exception|Passed!|Failed!' | head -40
  p=$(echo "$output" | sed -nE 's/.*Passed: +([0-9]+).*/\1/p' | tail -1)
  f=$(echo "$output" | sed -nE 's/.*Failed: +([0-9]+),.*/\1/p' | tail -1)
  if [ "$status" -ne 0 ] && [ "${f:-0}" -eq 0 ]; then f=1; echo "$class: test host ended with $status"; fi
  passed=$((passed + ${p:-0})); failed=$((failed + ${f:-0}))
done
echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
