# Sourced by test.sh and start.sh: the Mono registry with the Firebird instance (stubs/firebird/), and MONO_IOMAP.
export MONO_REGISTRY_PATH="$ROOT/.registry"
export MONO_IOMAP=all
KEY="$MONO_REGISTRY_PATH/LocalMachine/software/firebird project/firebird server/instances"
mkdir -p "$KEY"
echo "<values><value name=\"DefaultInstance\" type=\"string\">$ROOT/stubs/firebird/</value></values>" > "$KEY/values.xml"
