DB = paymentgateway
run = kill -0 $$(cat logs/$(1).pid 2>/dev/null) 2>/dev/null || { $(2) >>logs/$(1).log 2>&1 & echo $$! >logs/$(1).pid; }

src/bin/PaymentGateway.dll: $(shell find src -name '*.cs')
	mkdir -p src/bin
	mcs -t:library -out:$@ -r:System.Web.dll -r:System.Data.dll -r:System.Configuration.dll $^

start: src/bin/PaymentGateway.dll
	mkdir -p logs
	service postgresql start
	su postgres -c 'createuser -s root' 2>/dev/null || true
	createdb $(DB) 2>/dev/null && psql -q -d $(DB) -f db/schema.sql || true
	$(call run,sqlserver,python3 stubs/sqlserver.py $(DB))
	$(call run,fastcgi,fastcgi-mono-server4 --applications=/:src --socket=tcp:127.0.0.1:9000)
	$(call run,nginx,nginx -p $(CURDIR)/ -c nginx.conf)

test: start
	tests/run.sh
