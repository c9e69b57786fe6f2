#!/usr/bin/env bash
# Builds Market Update and runs its tests, or starts it, under Mono, with the replacement of the
# USDA Market News web server (stubs/server.py) answering as the HTTP proxy.
#   bash run.sh test     installs what is missing (apt-get, as root), builds and runs the tests
#   bash run.sh start    builds and starts the program (under Xvfb where there is no display)
cd "$(dirname "$0")"
PORT=${PORT:-8765}

if ! command -v mono >/dev/null || ! command -v xvfb-run >/dev/null; then
	apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y mono-devel \
		libmono-system-windows-forms4.0-cil xvfb xauth || exit 1
fi

python3 stubs/server.py "$PORT" & server=$!
trap 'kill $server 2>/dev/null' EXIT
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$PORT) 2>/dev/null && break; sleep 0.1; done
# Only the program and the tests go through the server; dotnet's own restore does not.
proxy=http://127.0.0.1:$PORT

case "$1" in
	test)
		dotnet build tests/Tests.csproj || exit 1
		# Mono keeps the user's registry under $HOME/.mono: the tests get a home of their own.
		HOME=$(mktemp -d) http_proxy=$proxy xvfb-run -a dotnet test --no-build tests/Tests.csproj ;;
	start)
		dotnet build MarketUpdate/MarketUpdate.csproj || exit 1
		[ -n "$DISPLAY" ] || xvfb="xvfb-run -a"
		http_proxy=$proxy $xvfb mono MarketUpdate/bin/Debug/net48/MarketUpdate.exe ;;
	*)
		echo "usage: bash run.sh test|start"; exit 2 ;;
esac
