#!/bin/bash
cd "$(dirname "$0")/.."
passed=0 failed=0
ok() { if [ $? = 0 ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL: $1"; fi; }
page() {
  html=$(curl -s -w '%{http_code}' --retry 30 --retry-delay 1 --retry-connrefused "http://127.0.0.1:8080/PaymentGateway/BackOfficeRequest.aspx?$1")
  xml=$(sed -n 's/.*id="XML" type="hidden" value="\([^"]*\)".*/\1/p' <<<"$html" | sed "s/&lt;/</g; s/&amp;/\&/g")
  refno=${xml#*<RefrenceNo>} refno=${refno%%<*}
}
bo() { echo "<ClientCode>$1</ClientCode><SessionId>$2</SessionId><ProductType>$3</ProductType><Amount>$4</Amount><RefrenceNo>$5</RefrenceNo><SegmentId>$6</SegmentId><BankRefNo>$7</BankRefNo>"; }
new_log() { tail -n +$((lines + 1)) logs/PG.log; }
lines=$(cat logs/PG.log 2>/dev/null | wc -l)

page 'ClientCode=C1&SessionId=S1&ProductType=EQ&SegmentId=1&Amount=100.50&BankRefNo=B1'; a=$refno
[[ $xml == "$(bo C1 S1 EQ 100.50 $a 1 B1)" ]]
ok "first XML"
page 'ClientCode=O%27Brien%26Co&SessionId=S2&ProductType=FO&SegmentId=2&Amount=7&BankRefNo=B2'; b=$refno
[[ $b == $((a + 1)) && $xml == "$(bo "O&apos;Brien&amp;Co" S2 FO 7 $b 2 B2)" ]]
ok "second XML with the next RefrenceNo"
rows=$(psql -qtAX -d paymentgateway -c "SELECT RefNo, ClientCode, Amount, BankRefNo, ProductType, SessionId, SegmentId FROM bo_pg_request WHERE RefNo IN ('$a', '$b') ORDER BY RefNo::int")
[[ $rows == "$a|C1|100.50|B1|EQ|S1|1"$'\n'"$b|O'Brien&Co|7|B2|FO|S2|2" ]]
ok "both rows stored as typed"
new_log | grep -q "inserted into database successfully" && new_log | grep -q "Request sent to BackOffice"
ok "log"
[[ -z $(ss -Htn state established sport = :1433) ]]
ok "connections closed"

kill "$(cat logs/sqlserver.pid)" && rm logs/sqlserver.pid
lines=$(wc -l < logs/PG.log)
page 'ClientCode=C3'
[[ $html == *'id="XML" type="hidden" />'*200 ]] && new_log | grep -q "Page_Load.*Snix_"
ok "stand-in stopped: HTTP 200, empty XML, error logged"
make -s start >/dev/null

echo "$passed passed, $failed failed"
[ $failed = 0 ]
