#!/usr/bin/env bash
# PrivaNo: ./run.sh test  installs what is missing, builds and runs the tests
#          ./run.sh start installs what is missing, builds and starts the program
set -euo pipefail
cd "$(dirname "$0")"

APT_PACKAGES="mono-devel libgdiplus xvfb xauth mariadb-server"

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

# MariaDB on 127.0.0.1 for the MySQL-mode tests: started when not running, with a test user that
# may create and drop databases named privano_test_*.
start_mariadb() {
    local sudo=""; [ "$(id -u)" -ne 0 ] && sudo="sudo"
    $sudo mariadb-admin ping >/dev/null 2>&1 || $sudo service mariadb start >/dev/null
    $sudo mariadb -e "CREATE USER IF NOT EXISTS 'privano'@'127.0.0.1' IDENTIFIED BY 'privano';
        GRANT ALL PRIVILEGES ON \`privano\\_test\\_%\`.* TO 'privano'@'127.0.0.1';"
    export PRIVANO_TEST_MYSQL="Server=127.0.0.1;User=privano;Password=privano"
}

case "${1:-}" in
    test)
        install_missing
        start_mariadb
        dotnet restore tests/PrivaNo.Tests
        dotnet build --no-restore tests/PrivaNo.Tests
        # A fresh profile for the whole run: tests never touch the real one.
        export DOTNET_CLI_HOME="${DOTNET_CLI_HOME:-$HOME}" NUGET_PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
        export HOME="$(mktemp -d)"
        export MONO_IOMAP=all
        xvfb-run -a dotnet test --no-build tests/PrivaNo.Tests
        ;;
    start)
        install_missing
        dotnet build src/PrivaNo.csproj
        echo "The program does not start yet: Program.cs and Form1 wait for their missing windows."
        exit 1
        ;;
    *)
        echo "usage: $0 test|start" >&2
        exit 2
        ;;
esac
