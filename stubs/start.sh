#!/bin/sh
# Starts the dashboard as a user would, on the stand-ins in stubs/ (README.md names them).
# The first start copies stubs/host to the run folder (run/ at the repo root, or OBTARA_RUN) and
# seeds there the registry that Windows and the installer would have; later starts, -TRIM ones
# too, see what earlier ones changed. Delete the run folder to start afresh.
set -e
REPO=$(cd "$(dirname "$0")/.." && pwd)
RUN=${OBTARA_RUN:-$REPO/run}
BIN=$REPO/src/bin/Release/net48

# One registry key of Mono's file registry: key folders are lower case, values in values.xml.
seed() {
    mkdir -p "$1"
    printf '<values>\n%s</values>\n' "$2" > "$1/values.xml"
}
value() {
    printf '<value name="%s"\ntype="%s">%s</value>\n' "$1" "$2" "$3"
}

if [ ! -d "$RUN" ]; then
    cp -r "$REPO/stubs/host" "$RUN"
    seed "$RUN/registry/LocalMachine/software/selletor/ssd dashboard" \
        "$(value InstallPath string "$BIN/")$(value ListaUrl string "file://$RUN/firmware/list.txt")$(value ActiveIsv int 1)"
    seed "$RUN/registry/LocalMachine/software/microsoft/windows nt/currentversion" \
        "$(value ProductName string "Windows 10 Pro")$(value CurrentVersion string 6.3)$(value CurrentMajorVersionNumber int 10)$(value CurrentMinorVersionNumber int 0)$(value CurrentBuild string 19045)"
    mkdir -p "$RUN/.mono/registry/CurrentUser/software/microsoft/windows/currentversion/runonce"
fi

export SELLETOR_HOST="$RUN" MONO_REGISTRY_PATH="$RUN/registry" MONO_BROWSER_ENGINE=webkit
export WINDIR="$REPO/stubs/windows" PATH="$REPO/stubs/bin:$PATH" HOME="$RUN"
cd "$RUN"
exec mono "$BIN/ObtaRa.exe" "$@"
