@echo off
rem Formats the ED3 data card in the drive given as the only argument (e.g. E:).
format %1 /FS:FAT /V:ED3CARD /Q
