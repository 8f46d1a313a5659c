#!/bin/sh
# Stands in for the product's setup program that the product-info stand-in names as its download
# (galrolio/download): the real one installs the new release; this one only records when it ran and
# with which arguments (one line in /tmp/galrolio-stubs/setup-runs.log) and exits 0.
mkdir -p /tmp/galrolio-stubs
echo "$(date -u +%FT%TZ) setup run: $0 $*" >> /tmp/galrolio-stubs/setup-runs.log
exit 0
