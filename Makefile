PACKAGES = mono-devel mono-fastcgi-server4 nginx-light mariadb-server
MONO = fastcgi-mono-server4 /applications=/:$(CURDIR)/src /socket=tcp:127.0.0.1:9000 > mono.log 2>&1 & echo $$! > mono.pid
NGINX = nginx -p $(CURDIR)/ -c nginx.conf

test: database build host
	mysql pos < tests/seed.sql
	dotnet test tests; status=$$?; $(MAKE) stop; exit $$status

start: database build
	$(MONO)
	$(NGINX) -g 'daemon off;'

install:
	dpkg -s $(PACKAGES) > /dev/null 2>&1 || (apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $(PACKAGES))

database: install
	service mariadb start
	mysql -e "CREATE DATABASE IF NOT EXISTS pos; CREATE USER IF NOT EXISTS pos@'127.0.0.1' IDENTIFIED BY 'pos'; GRANT ALL ON pos.* TO pos@'127.0.0.1'"
	mysql pos < db/schema.sql

build: install
	dotnet build lib
	dotnet build stubs/ZipForge

host:
	$(MONO)
	$(NGINX)
	for i in $$(seq 60); do curl -sf -o /dev/null http://127.0.0.1:8080/Logout.aspx && break; sleep 2; done

stop:
	-$(NGINX) -s stop
	-kill $$(cat mono.pid)
	-service mariadb stop

.PHONY: test start install database build host stop
