#!/bin/sh
# Stand-in for the device's backup/restore program \Flash\Solnolia\JVER\JVERSystemupdate.exe (a
# program of the device, not of this project): it only says that it was started.
echo "JVERSystemupdate: backup / restore of programs and data started"
