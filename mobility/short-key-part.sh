# Mono's machine store leaves the private key off a certificate when a part of the key is shorter
# than full length (a leading zero byte); the scripts that put client certificates there make such
# a key again. short_key_part <key file>: true when a private key part is short.
short_key_part() {
    openssl rsa -in "$1" -text -noout 2>/dev/null | perl -ne '
        if (/^(\w+):/) { $k = $1; next } s/[\s:]//g; $h{$k} .= $_;
        END { s/^(00)+// for values %h; my $n = length $h{modulus};
              exit(!grep { length($h{$_}) < ($_ eq "privateExponent" ? $n : $n / 2) } qw(privateExponent prime1 prime2 exponent1 exponent2 coefficient)) }'
}
