#!/usr/bin/env bash
# PrivaNo: ./run.sh test [dotnet test options]  installs what is missing, builds and runs the tests
#          ./run.sh start installs what is missing, builds and starts the program (with the
#                         stand-in servers; under Xvfb when there is no display)
set -euo pipefail
cd "$(dirname "$0")"

APT_PACKAGES="mono-devel libgdiplus xvfb xauth mariadb-server fonts-liberation cups printer-driver-cups-pdf fonts-symbola"

install_missing() {
    local missing=()
    for p in $APT_PACKAGES; do
        dpkg -s "$p" >/dev/null 2>&1 || missing+=("$p")
    done
    if [ ${#missing[@]} -gt 0 ]; then
        local sudo=""; [ "$(id -u)" -ne 0 ] && sudo="sudo"
        $sudo apt-get update -qq
        DEBIAN_FRONTEND=noninteractive $sudo apt-get install -y -qq "${missing[@]}" >/dev/null
    fi
}

# The stand-in servers (stubs/PrivaNo.Servers: AFIP SDK API, backup upload, MercadoPago, update
# feed) on 127.0.0.1:$1 (0: any free port), started in the background unless already listening
# there, keeping their data in $2; the PRIVANO_* settings then point the program at them (an
# update feed already set, even empty for none, is kept).
start_servers() {
    local url="http://127.0.0.1:$1"
    if [ "$1" = 0 ] || ! (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null; then
        mkdir -p "$2" && rm -f "$2/url"
        PRIVANO_SERVERS_DATA="$2" dotnet stubs/PrivaNo.Servers/bin/Debug/net10.0/PrivaNo.Servers.dll --urls "$url" >"$2/servers.log" 2>&1 &
        SERVERS_PID=$!
        trap 'kill "$SERVERS_PID" 2>/dev/null || true' EXIT
        for _ in $(seq 150); do [ -s "$2/url" ] && break; sleep 0.2; done
        [ -s "$2/url" ] || { cat "$2/servers.log" >&2; exit 1; }
        url="$(cat "$2/url")"
    fi
    export PRIVANO_SERVERS_DATA="$2" PRIVANO_AFIP_URL="$url/afip" PRIVANO_BACKUP_URL="$url/backup/upload" \
        PRIVANO_MP_URL="$url/mp" PRIVANO_UPDATE_URL="${PRIVANO_UPDATE_URL-$url/update/manifest.json}"
}

# MariaDB on 127.0.0.1 for the MySQL-mode tests: started when not running, with a test user that
# may create and drop databases named privano_test_*, and, as the start-up configuration window
# does on the register that holds the database, hand on its rights on the database `PrivaNo` to
# its account for the other registers ('privano'@'%') and flush the privileges.
start_mariadb() {
    local sudo=""; [ "$(id -u)" -ne 0 ] && sudo="sudo"
    $sudo mariadb-admin ping >/dev/null 2>&1 || $sudo service mariadb start >/dev/null
    $sudo mariadb -e "CREATE USER IF NOT EXISTS 'privano'@'127.0.0.1' IDENTIFIED BY 'privano';
        GRANT ALL PRIVILEGES ON \`privano\\_test\\_%\`.* TO 'privano'@'127.0.0.1';
        CREATE USER IF NOT EXISTS 'privano'@'%' IDENTIFIED BY 'privano';
        GRANT ALL PRIVILEGES ON \`PrivaNo\`.* TO 'privano'@'127.0.0.1' WITH GRANT OPTION;
        GRANT RELOAD ON *.* TO 'privano'@'127.0.0.1';"
    export PRIVANO_TEST_MYSQL="Server=127.0.0.1;User=privano;Password=privano"
}

# The ticket printer: CUPS running, with cups-pdf's "PDF" printer as the default one. It writes
# each printed page as a PDF to ~/PDF of the printing user.
start_cups() {
    local sudo=""; [ "$(id -u)" -ne 0 ] && sudo="sudo"
    [ "$(lpstat -r 2>/dev/null || true)" = "scheduler is running" ] || $sudo service cups start >/dev/null
    for _ in $(seq 50); do [ "$(lpstat -r 2>/dev/null || true)" = "scheduler is running" ] && break; sleep 0.2; done
    lpstat -p PDF >/dev/null 2>&1 || $sudo lpadmin -p PDF -v cups-pdf:/ -E -m lsb/usr/cups-pdf/CUPS-PDF_opt.ppd
    [ "$(lpstat -d 2>/dev/null || true)" = "system default destination: PDF" ] || $sudo lpadmin -d PDF
}

case "${1:-}" in
    test)
        install_missing
        start_mariadb
        start_cups
        dotnet restore tests/PrivaNo.Tests
        dotnet build --no-restore tests/PrivaNo.Tests
        dotnet build stubs/PrivaNo.Servers
        # A fresh profile for the whole run: tests never touch the real one.
        export DOTNET_CLI_HOME="${DOTNET_CLI_HOME:-$HOME}" NUGET_PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
        export HOME="$(mktemp -d)"
        export MONO_IOMAP=all
        start_servers 0 "$HOME/servers"
        xvfb-run -a dotnet test --no-build tests/PrivaNo.Tests "${@:2}"
        ;;
    start)
        install_missing
        start_cups
        dotnet build src/PrivaNo.csproj
        dotnet build stubs/PrivaNo.Servers
        start_servers "${PRIVANO_SERVERS_PORT:-5080}" "${XDG_DATA_HOME:-$HOME/.local/share}/PrivaNo.Servers"
        # Under Mono, backslash paths stay as they are; the shop's own culture (Argentina) unless
        # one is set; Xvfb where there is no display.
        export MONO_IOMAP=all
        case "${LANG:-C}" in C|C.*|POSIX) export LANG=es_AR.UTF-8 ;; esac
        if [ -n "${DISPLAY:-}" ]; then mono src/bin/Debug/net48/PrivaNo.exe
        else xvfb-run -a -s "-screen 0 1366x768x24" mono src/bin/Debug/net48/PrivaNo.exe; fi
        ;;
    *)
        echo "usage: $0 test|start" >&2
        exit 2
        ;;
esac
