#!/usr/bin/env bash
# Starts Debian's ngircd on the loopback interface for the IRC tests and runs (installs it if missing).
# Port: $IRC_PORT (default 16667); the tests and host scripts read IRC_SERVER (default "localhost") and
# IRC_PORT the same way. Idempotent: returns at once when the port already answers.
set -u
PORT=${IRC_PORT:-16667}
answers() { (exec 3<>/dev/tcp/localhost/$PORT) 2>/dev/null; }
answers && exit 0
if ! command -v ngircd >/dev/null && [ ! -x /usr/sbin/ngircd ]; then
  (apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq ngircd) >/dev/null || exit 1
fi
DIR=${TMPDIR:-/tmp}/ngircd-$PORT
mkdir -p "$DIR"
cat > "$DIR/ngircd.conf" <<EOF
[Global]
Name = irc.test.local
Info = IRC server for the game's tests
Listen = 127.0.0.1
Ports = $PORT
MotdPhrase = "Test server"
PidFile = $DIR/ngircd.pid
ServerUID = $(id -u)
ServerGID = $(id -g)
[Limits]
MaxConnectionsIP = 0
[Options]
DNS = no
Ident = no
PAM = no
EOF
PATH=$PATH:/usr/sbin ngircd -f "$DIR/ngircd.conf" >"$DIR/ngircd.log" 2>&1 || { cat "$DIR/ngircd.log"; exit 1; }
for i in $(seq 50); do answers && exit 0; sleep 0.1; done
echo "ngircd did not answer on port $PORT" >&2; cat "$DIR/ngircd.log" >&2; exit 1
