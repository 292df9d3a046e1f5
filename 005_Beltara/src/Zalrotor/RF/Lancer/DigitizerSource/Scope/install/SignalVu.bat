@echo off
rem Starts the analysis program installed beside this file on the scope.
start "" "%~dp0Stinger.exe" %*
