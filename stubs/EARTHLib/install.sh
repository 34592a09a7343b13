#!/bin/sh
# Stand-in for Google Earth's installer (see EARTHLib.cs beside this file): it leaves what the map
# view reads before it starts the host, the key HKCU\Software\Google\Google Earth Plus with its
# value shown_LeftPanel, in the current user's registry where Mono keeps it. A value already there
# stays as it is.
key="$HOME/.mono/registry/CurrentUser/software/google/google earth plus"
[ -f "$key/values.xml" ] && exit 0
mkdir -p "$key"
printf '<values>\n<value name="shown_LeftPanel"\ntype="string">false</value>\n</values>\n' > "$key/values.xml"
