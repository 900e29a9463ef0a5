# Sourced by the start scripts: writes values into Mono's registry (HKLM, one values.xml per key).
REG_ROOT="${MONO_REGISTRY_PATH:-/etc/mono/registry}/LocalMachine"
# set_reg <key path, backslashes> <value name> <string|int> <data>: replaces one value, keeps the rest.
set_reg() {
    local dir file
    dir="$REG_ROOT/$(echo "$1" | tr '\\' '/' | tr '[:upper:]' '[:lower:]')"
    file="$dir/values.xml"
    mkdir -p "$dir"
    [ -f "$file" ] || printf '<values>\n</values>\n' > "$file"
    NAME="$2" TYPE="$3" DATA="$4" perl -0pi -e '
        my ($n, $t, $d) = ($ENV{NAME}, $ENV{TYPE}, $ENV{DATA});
        for ($d) { s/&/&amp;/g; s/</&lt;/g; s/>/&gt;/g; }
        s{<values\s*/>}{<values>\n</values>};
        s{<value name="\Q$n\E"\s[^>]*>.*?</value>\s*}{}s;
        s{</values>}{<value name="$n"\ntype="$t">$d</value>\n</values>};' "$file"
}
