#!/usr/bin/env bash
# Builds the stand-in ATV61PS2Wrapper.dll (ATV61PS2Wrapper.c) for linux-x64 and
# linux-arm64, installing Debian's cross gcc for the other architecture. After a
# rebuild, put the printed SHA-256 sums into ChecksumManager.PossibleWHashKeys.
set -euo pipefail
cd "$(dirname "$0")"
declare -A compiler=([x64]=x86_64-linux-gnu-gcc [arm64]=aarch64-linux-gnu-gcc)
declare -A package=([x64]=gcc-x86-64-linux-gnu [arm64]=gcc-aarch64-linux-gnu)
for arch in x64 arm64; do
    if ! command -v "${compiler[$arch]}" > /dev/null; then
        apt-get update && apt-get install -y "${package[$arch]}"
    fi
    mkdir -p "linux-$arch"
    "${compiler[$arch]}" -shared -fPIC -O2 -s -o "linux-$arch/ATV61PS2Wrapper.dll" ATV61PS2Wrapper.c
done
sha256sum ATV61_GP.dll linux-*/ATV61PS2Wrapper.dll
