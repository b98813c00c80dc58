#!/bin/sh
# STAND-IN for the printer (a device): files each printed document under the printer's name,
# in ${PRINT_SPOOL:-/tmp/restauprint-printed}/<printer>/, as the code page 1253 text it was given.
# Used as PRCOMMAND "sh" with PRPARAM "<this file> {PRINTER} {FILE}".
dir="${PRINT_SPOOL:-/tmp/restauprint-printed}/$1"
mkdir -p "$dir"
cp "$2" "$dir/$(date +%Y%m%d%H%M%S)-$$.txt"
