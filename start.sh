#!/bin/bash
# Builds the game and plays it: starts the game server stand-in (unless GAME_SERVER_URL names a
# running server), then the host, which reads commands on stdin (`help` lists them).
# Settings (environment): GAME_DATA_DIR (./.gamedata), GAME_SERVER_PORT (8080),
# GAME_SERVER_URL (http://127.0.0.1:$GAME_SERVER_PORT), GAME_STORAGE_DIR (./.gamestorage).
set -e
cd "$(dirname "$0")"
export GAME_DATA_DIR="${GAME_DATA_DIR:-$PWD/.gamedata}"
export GAME_STORAGE_DIR="${GAME_STORAGE_DIR:-$PWD/.gamestorage}"
export GAME_SERVER_PORT="${GAME_SERVER_PORT:-8080}"
export GAME_RESOURCES="${GAME_RESOURCES:-$PWD/src/Resources}"
mkdir -p "$GAME_DATA_DIR" "$GAME_STORAGE_DIR"
dotnet build Game.sln -v q -nologo >&2

answers() { curl -sf -o /dev/null --max-time 2 "${GAME_SERVER_URL%/}/time"; }
if [ -z "$GAME_SERVER_URL" ]; then
	export GAME_SERVER_URL="http://127.0.0.1:$GAME_SERVER_PORT"
	# The server runs until its stdin closes: a fifo that only this script holds open, closed on
	# exit (also when the script is killed). Signals are not used: `dotnet run` passes them on to
	# its whole process group, this script included.
	fifo=$(mktemp -u)
	mkfifo "$fifo"
	exec 3<>"$fifo"
	dotnet run --no-build --project stubs/GameServer <"$fifo" 3>&- >&2 &
	server=$!
	trap 'st=$?; exec 3>&-; rm -f "$fifo"; wait $server; exit $st' EXIT
fi
for i in $(seq ${server:+100}${server:-5}); do
	answers && break
	if [ -n "$server" ] && ! kill -0 "$server" 2>/dev/null; then echo "the game server stopped" >&2; exit 1; fi
	sleep 0.2
done
if ! answers; then
	[ -n "$server" ] && { echo "the game server does not answer" >&2; exit 1; }
	echo "no game server answers at $GAME_SERVER_URL: the game starts offline" >&2
fi
dotnet run --no-build --project host 3>&-
