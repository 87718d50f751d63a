#!/bin/bash
# Installs what the build, the tests and the example site need (where missing), starts MariaDB, creates database dbo
# with the user that example/web.config's SiteSqlServer names, and loads the DNN stand-in tables and the module's
# install script, replacing {databaseOwner} and {objectQualifier} as DNN's installer does. Further SQL files given
# as arguments are loaded the same way.
set -euo pipefail
cd "$(dirname "$0")/.."

packages="mono-complete mariadb-server nginx-light mono-fastcgi-server4"
if ! dpkg -s $packages >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $packages
fi
service mariadb status >/dev/null 2>&1 || service mariadb start

mysql -e "CREATE DATABASE IF NOT EXISTS dbo CHARACTER SET utf8mb4;
    CREATE USER IF NOT EXISTS 'dnn'@'localhost' IDENTIFIED BY 'dnn';
    GRANT ALL ON dbo.* TO 'dnn'@'localhost';"
for script in stubs/DotNetNuke.Tables.sql src/Providers/DataProviders/SqlDataProvider/01.00.00.SqlDataProvider "$@"; do
    sed -e 's/{databaseOwner}/dbo./g' -e 's/{objectQualifier}//g' "$script" | mysql --default-character-set=utf8mb4 dbo
done
