#!/usr/bin/env bash
# Builds the program, then runs it as users do; ends with "N passed, N failed".
cd "$(dirname "$0")/.." || exit 1
dotnet build src/IniFileManipulator/IniFileManipulator -nologo -v q || exit 1
app=src/IniFileManipulator/IniFileManipulator/bin/Debug/net10.0/IniFileManipulator
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
passed=0
failed=0

# check NAME GOT EXPECTED
check()
{
    if [ "$2" = "$3" ]
    then
        passed=$((passed + 1))
    else
        failed=$((failed + 1))
        printf 'FAIL: %s\n--- expected:\n%s\n--- got:\n%s\n' "$1" "$3" "$2"
    fi
}

got=$("$app" -?; echo "exit $?")
check help "$(tail -n 5 <<< "$got")" "-INI: Full path to the INI file to be manipulated
-SECTION: Section in the INI file
-KEY: Key in the INI file
-VALUE: Value of the key
exit 0"

ini=$(printf '; settings\n[Main]\nName=Old\nSize=1\n\n[Other]\nKey=Value')
echo "$ini" > "$work/a.ini"
got=$("$app" -INI:"$work/a.ini" -SECTION:Main -KEY:Name; echo "exit $?")
check "wrong parameters" "$(tail -n 2 <<< "$got"; cat "$work/a.ini")" "Wrong parameters
exit 1
$ini"

# an existing key in another case, a key of a later section added to this one, a new section
"$app" -INI:"$work/a.ini" -SECTION:main -KEY:NAME -VALUE:Demo > /dev/null
"$app" -INI:"$work/a.ini" -SECTION:Main -KEY:Key -VALUE:Red > /dev/null
"$app" -INI:"$work/a.ini" -SECTION:New -KEY:Id -VALUE:7 > /dev/null
check write "$(cat "$work/a.ini")" "; settings
[Main]
Name=Demo
Size=1
Key=Red

[Other]
Key=Value
[New]
Id=7"

"$app" -INI:"$work/new.ini" -SECTION:S -KEY:k -VALUE:v > /dev/null
check "missing file" "$(cat "$work/new.ini")" "[S]
k=v"

got=$("$app" -INI:"$work/none/a.ini" -SECTION:S -KEY:k -VALUE:v; echo "exit $?")
check "unwritable file" "$(sed -n 3p <<< "$got"; tail -n 1 <<< "$got")" "Error while manipulating INI file!
exit 1"

echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
