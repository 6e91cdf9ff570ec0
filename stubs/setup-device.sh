#!/usr/bin/env bash
# Lays out the stand-in device on this machine, where the device's "\" is "/" (the programs run
# under Mono with MONO_IOMAP=all). Run as root after the build. What exists is kept; with
# --reset the device is laid out fresh, as the tests need it.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
reset=${1:-}

# A registry key of Mono's store (HKLM under /etc/mono/registry for root, HKCU under ~/.mono):
# key HIVE 'path\of\key' 'xml of its values'
key() {
	local dir
	dir="$2"; dir="${dir//\\//}"; dir="${dir,,}"
	case "$1" in
		HKLM) dir="/etc/mono/registry/LocalMachine/$dir" ;;
		HKCU) dir="$HOME/.mono/registry/CurrentUser/$dir" ;;
	esac
	if [ "$reset" = "--reset" ] || [ ! -e "$dir/values.xml" ]; then
		mkdir -p "$dir"
		printf '<values>\n%s\n</values>\n' "$3" > "$dir/values.xml"
	fi
}
int() { printf '<value name="%s" type="int">%s</value>' "$1" "$2"; }
str() { printf '<value name="%s" type="string">%s</value>' "$1" "$2"; }
multi() { printf '<value name="%s" type="string-array"><string>%s</string></value>' "$1" "$2"; }
# file PATH: the file's content from standard input, kept when it exists
file() {
	if [ "$reset" = "--reset" ] || [ ! -e "$1" ]; then
		mkdir -p "$(dirname "$1")"
		cat > "$1"
	else
		cat > /dev/null
	fi
}

if [ "$reset" = "--reset" ]; then
	rm -rf /etc/mono/registry/LocalMachine /etc/mono/registry/ClassesRoot "$HOME/.mono/registry/CurrentUser" /Windows/ftp-password /Windows/clock-offset
fi

# \Windows: the stand-in CAB installer and the shell folders
mkdir -p "/Windows/Start Menu/Programs" /Windows/Desktop /Windows/StartUp "/Program Files"
cp "$here/wceload/bin/Debug/net48/wceload.exe" /Windows/wceload.exe

# \Flash: the flash drive of the device
mkdir -p /Flash/Solnolia/USB /Flash/Solnolia/JVER /Flash/Solnolia/Config /Flash/Solnolia/System
install -m 755 "$here/JVERSystemupdate.sh" /Flash/Solnolia/JVER/JVERSystemupdate.exe
# the software files that Solnolia's Register registers (Reg="1" in the device info config)
for dll in Jet32X JetFTPX; do
	echo "stand-in for $dll.dll" | file "/Flash/Solnolia/System/$dll.dll"
done

# the LED driver's and the USB keyboard's configuration: service, LED registers, LED sources
leds() {
	local i
	for ((i = 1; i <= $1; i++)); do
		printf '        <LED Number="%s" Source="1" />\n' "$i"
	done
}
service='InterfaceType="3" ControllerType="254" IPAddress="192.168.1.1" SerialPort="1" SendPortNumber="0" TimeOut="2000" Baudrate="38400" Disabled="0"'
file /Flash/Solnolia/USB/BLKConf.xml <<XML
<?xml version="1.0" encoding="utf-8"?>
<JETBLKConfiguration>
  <Services>
    <Service $service>
      <LEDs StartRegister="210" Count="8" PollFrequency="250" OnComError="255">
$(leds 8)
      </LEDs>
    </Service>
  </Services>
</JETBLKConfiguration>
XML
file /Flash/Solnolia/USB/JHIConf.xml <<XML
<?xml version="1.0" encoding="utf-8"?>
<JHIUSBConfiguration>
  <Services>
    <Service $service>
      <LEDs StartRegister="210" Count="64" PollFrequency="250" OnComError="255">
$(leds 64)
      </LEDs>
      <Keys StartRegister="200" Count="6" />
    </Service>
  </Services>
</JHIUSBConfiguration>
XML
# the project that the embedded runtime starts
file /Flash/Solnolia/JVER/JVERDeviceCE.xml <<XML
<?xml version="1.0" encoding="utf-8"?>
<JVER-DeviceConfig>
  <Start-Project Path="" />
</JVER-DeviceConfig>
XML

# Display
key HKLM 'Drivers\Display\MNVideo\Backlight' "$(int AC 60)"
key HKLM 'Drivers\Display\MNVideo\Contrast' "$(int Contrast 40)"
key HKCU 'ControlPanel\BackLight' "$(int ACTimeout 300; int UseExt 1)"
key HKLM 'System\GDI\Drivers' "$(int Angle 0)"
key HKLM 'init' "$(str Launch50 explorer.exe)"
key HKLM 'HARDWARE\DEVICEMAP\TOUCH' "$(int setupok 1)"

# TCP/IP of the network adapter (JV10xx: EMAC1)
for adapter in LAN90001 EMAC1; do
	key HKLM "Comm\\$adapter\\Parms\\TcpIP" "$(int EnableDHCP 1; multi IpAddress 192.168.1.1; multi Subnetmask 255.255.255.0; multi DefaultGateway 0.0.0.0)"
done

# Info: the image of the operating system
key HKLM 'Software\Evnezo\OS\Version' "$(str ArticleNr 'CE-IMAGE-0001'; str BuildDate '2026-12-01')"

# Rotary Encoder: the knob's speed levels
key HKLM 'Drivers\BuiltIn\KEYPAD' "$(for i in 1 2 3 4 5; do int "RotaryEventSpeedLevel_$i" $((61 - 10 * i)); done)"

# Keys: the soft keyboard; Startup: the browser's start page
key HKCU 'ControlPanel\Sip' "$(int AllowChange 1; int Disabled 0)"
key HKCU 'Software\Microsoft\Internet Explorer\Main' "$(int 'Disable Auto SIP' 0; str 'Start Page' 'file:\\\Flash\index.htm')"

# Options: USB mouse support and the start-up hotkeys
key HKLM 'Drivers\Display\MNVideo\PXA27x' "$(int Mouse 0)"
key HKLM 'SOFTWARE\Evnezo\HOTKEYS' ''
