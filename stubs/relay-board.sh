#!/bin/bash
# Stand-in for the relay board (an Arduino on a serial port): socat makes a pseudo-terminal pair, the program opens
# one end (RelayOption:ComPort = /tmp/ttyRELAY), this script answers on the other (/tmp/ttyBOARD) line by line:
# PING -> PONG, TABLE:n:ON|OFF -> OK:n:ON|OFF. Usage: stubs/relay-board.sh [program end] [board end]
program=${1:-/tmp/ttyRELAY}
board=${2:-/tmp/ttyBOARD}
while true; do
    socat pty,raw,echo=0,link="$program" pty,raw,echo=0,link="$board" &
    socat_pid=$!
    trap 'kill $socat_pid 2>/dev/null; exit' INT TERM EXIT
    while [ ! -e "$board" ]; do sleep 0.1; done
    while IFS= read -r line; do
        line=${line%$'\r'}
        echo "board: $line" >&2
        case $line in
            PING) printf 'PONG\n' ;;
            TABLE:*:ON | TABLE:*:OFF) printf 'OK:%s\n' "${line#TABLE:}" ;;
        esac
    done <"$board" >"$board"
    # The program closed its end: socat has ended, make a new pair.
    wait $socat_pid
done
