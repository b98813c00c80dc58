#!/bin/sh
# STAND-IN: loads the shop database stand-in (stubs/shop.sql) into a running MariaDB as root
# (through its unix socket), with a user shop/shop for the shop server stand-in. The sample print
# rows run stubs/printcmd.sh, the print command stand-in.
set -e
here=$(cd "$(dirname "$0")" && pwd)
mysql -uroot -e "CREATE DATABASE IF NOT EXISTS shop CHARACTER SET utf8mb4;
  CREATE USER IF NOT EXISTS 'shop'@'localhost' IDENTIFIED BY 'shop';
  CREATE USER IF NOT EXISTS 'shop'@'127.0.0.1' IDENTIFIED BY 'shop';
  GRANT ALL ON shop.* TO 'shop'@'localhost';
  GRANT ALL ON shop.* TO 'shop'@'127.0.0.1';"
sed -e "s|@PRCOMMAND@|sh|" -e "s|@PRPARAM@|$here/printcmd.sh {PRINTER} {FILE}|" "$here/shop.sql" | mysql -uroot --default-character-set=utf8mb4 shop
