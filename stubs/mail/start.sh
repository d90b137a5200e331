#!/usr/bin/env bash
# Stand-in for the SMTP server smtp.mytday.example:587 (STARTTLS) that UserJson.MailOTP sends through:
# Debian's python3-aiosmtpd on 127.0.0.1:587, with a certificate for smtp.mytday.example that this machine trusts,
# and the name mapped to 127.0.0.1 in /etc/hosts. Run as root; running it again does no harm.
# Each mail it receives is written to /var/log/mytday-mail.log.
set -euo pipefail
dir=/etc/mytday-mail
log=/var/log/mytday-mail.log

if ! /usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null || ! command -v openssl >/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq python3-aiosmtpd openssl ca-certificates >/dev/null
fi

if [ ! -f $dir/cert.pem ]; then
  mkdir -p $dir
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=smtp.mytday.example \
    -addext subjectAltName=DNS:smtp.mytday.example -keyout $dir/key.pem -out $dir/cert.pem 2>/dev/null
fi
if ! cmp -s $dir/cert.pem /usr/local/share/ca-certificates/mytday-mail.crt; then
  cp $dir/cert.pem /usr/local/share/ca-certificates/mytday-mail.crt
  update-ca-certificates >/dev/null 2>&1
fi

grep -q ' smtp.mytday.example$' /etc/hosts || echo '127.0.0.1 smtp.mytday.example' >> /etc/hosts

if ! (exec 3<>/dev/tcp/127.0.0.1/587) 2>/dev/null; then
  PYTHONUNBUFFERED=1 nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:587 \
    --tlscert $dir/cert.pem --tlskey $dir/key.pem >> $log 2>&1 < /dev/null &
  for i in $(seq 50); do
    (exec 3<>/dev/tcp/127.0.0.1/587) 2>/dev/null && break
    sleep 0.2
  done
fi
echo "mail stand-in on smtp.mytday.example:587, mails in $log"
