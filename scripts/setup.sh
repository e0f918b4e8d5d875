#!/bin/sh
# Installs Mono, Xvfb and Firebird 3, starts the server and (re)creates the database from src/Data/DBTTS.sql.
# Runs as root; safe to run again.
set -e
ROOT=$(cd "$(dirname "$0")/.." && pwd)
DATA=$ROOT/src/bin/Debug/net48/Data
DB=$DATA/DBTTS.FDB
SQL=$ROOT/src/Data/DBTTS.sql
PW='<password>'
export DEBIAN_FRONTEND=noninteractive

PKGS="mono-complete xvfb xauth firebird3.0-server firebird3.0-utils"
if ! dpkg -s $PKGS >/dev/null 2>&1; then
    apt-get update -q
    apt-get install -y -q $PKGS
fi

# The server, run as user firebird (no systemd here)
if ! pgrep -x fbguard >/dev/null; then
    su firebird -s /bin/sh -c "/usr/sbin/fbguard -daemon -forever"
fi
svc() { fbsvcmgr localhost:service_mgr user SYSDBA password "$@"; }
. /etc/firebird/3.0/SYSDBA.password
i=0
until svc "$PW" info_server_version >/dev/null 2>&1; do
    # SYSDBA still has the password the install chose: set the one of the connection string
    if svc "$ISC_PASSWORD" action_modify_user sec_username SYSDBA sec_password "$PW" >/dev/null 2>&1; then
        sed -i "s/^ISC_PASSWORD=.*/ISC_PASSWORD=\"$PW\"/" /etc/firebird/3.0/SYSDBA.password
    fi
    i=$((i+1)); [ $i -lt 30 ] || { echo "Firebird does not answer" >&2; exit 1; }
    sleep 1
done

# The alias of the connection string (src/app.config), and a path user firebird can reach
CONF=/etc/firebird/3.0/databases.conf
sed -i '/^TTSRFdb[ =]/d' $CONF
echo "TTSRFdb = $DB" >> $CONF
mkdir -p "$DATA"
chown firebird:firebird "$DATA"
d=$DATA
while [ "$d" != / ]; do d=$(dirname "$d"); chmod o+x "$d"; done

# The database, made again whenever the schema script is newer than it
if [ ! -f "$DB" ] || [ "$SQL" -nt "$DB" ]; then
    rm -f "$DB"
    echo "create database 'localhost:TTSRFdb' default character set UTF8;" | isql-fb -q -user SYSDBA -password "$PW"
    if [ -f "$SQL" ]; then isql-fb -q -user SYSDBA -password "$PW" -i "$SQL" localhost:TTSRFdb || { rm -f "$DB"; exit 1; }; fi
fi
