#!/bin/bash
# Stand-in for the agent's local account program that 013's LDRemoteManageAccount runs on a managed machine
# through RAXFerAPI: it works on this machine's own local accounts and groups (/etc/passwd and /etc/group, changed
# with the shadow tools, so it must run as root to change them). The first argument names the job:
#   QUERY                                   lines "USER<TAB>name<TAB>full name<TAB>description" and
#                                           "GROUP<TAB>name<TAB>members" (members comma separated)
#   ADDUSER name full description password mustChange cannotChange neverExpires disabled
#   EDITUSER name full description password mustChange cannotChange neverExpires disabled locked
#            profilePath logonScript homeFolder homeDrive addGroups removeGroups
#   DELETEUSER name | RENAMEUSER name newname | RESETPASSWORD name password
#   ADDGROUP name comment addMembers removeMembers | EDITGROUP (the same) | DELETEGROUP name | RENAMEGROUP name newname
# Flags are TRUE/FALSE; member lists are separated by commas or semicolons. The full name and description are
# the first and last fields of the account's comment (GECOS); "disabled" expires the account, "locked" locks its
# password, "cannot change" sets the minimum password age to its maximum. A group's comment, the profile path,
# logon script and home drive have no counterpart here and are left out. The caller's quote and backslash come as
# 0x18 and 0x19. Prints OK, or ERROR and the failing tool's message, on standard output.
args=()
for a in "$@"; do a="${a//$'\x18'/\"}"; args+=("${a//$'\x19'/\\}"); done
set -- "${args[@]}"

run() { local out; out="$("$@" 2>&1)" || { echo "ERROR: $*: $out"; exit 1; }; }
members() { tr ',;' '\n\n' <<< "$1" | sed 's/^ *//; s/ *$//' | grep -v '^$' || true; }
comment() { echo "${1//,/ },,,,${2//,/ }"; }
flags() { # user mustChange cannotChange neverExpires disabled
    [ "$2" = TRUE ] && run chage -d 0 "$1"
    if [ "$3" = TRUE ]; then run chage -m 99999 "$1"; else run chage -m 0 "$1"; fi
    [ "$4" = TRUE ] && run chage -M -1 "$1"
    if [ "$5" = TRUE ]; then run usermod -e 1 "$1"; else run usermod -e '' "$1"; fi
    return 0
}
password() { [ -z "$2" ] || printf '%s:%s\n' "$1" "$2" | run chpasswd; }
groupmembers() { # group addMembers removeMembers
    local m
    for m in $(members "$2"); do run gpasswd -a "$m" "$1"; done
    for m in $(members "$3"); do run gpasswd -d "$m" "$1"; done
}

case "$1" in
    QUERY)
        awk -F: '{ n = split($5, f, ","); print "USER\t" $1 "\t" f[1] "\t" (n > 1 ? f[n] : "") }' /etc/passwd
        awk -F: '{ print "GROUP\t" $1 "\t" $4 }' /etc/group
        exit 0 ;;
    ADDUSER)
        run useradd -M -c "$(comment "$3" "$4")" "$2"
        password "$2" "$5"
        flags "$2" "$6" "$7" "$8" "$9" ;;
    EDITUSER)
        run usermod -c "$(comment "$3" "$4")" "$2"
        password "$2" "$5"
        flags "$2" "$6" "$7" "$8" "$9"
        if [ "${10}" = TRUE ]; then run usermod -L "$2"; else usermod -U "$2" >/dev/null 2>&1 || true; fi
        [ -z "${13}" ] || run usermod -d "${13}" "$2"
        for g in $(members "${15}"); do run gpasswd -a "$2" "$g"; done
        for g in $(members "${16}"); do run gpasswd -d "$2" "$g"; done ;;
    DELETEUSER) run userdel "$2" ;;
    RENAMEUSER) run usermod -l "$3" "$2" ;;
    RESETPASSWORD) password "$2" "$3" ;;
    ADDGROUP)
        run groupadd "$2"
        groupmembers "$2" "$4" "$5" ;;
    EDITGROUP) groupmembers "$2" "$4" "$5" ;;
    DELETEGROUP) run groupdel "$2" ;;
    RENAMEGROUP) run groupmod -n "$3" "$2" ;;
    *) echo "ERROR: unknown job $1"; exit 1 ;;
esac
echo OK
