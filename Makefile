# Builds the native stand-ins, the library, its tests and the example; runs the tests or the example.
STUBS = stubs/bin/libkernel32.so stubs/bin/libATWS.so

all: $(STUBS)
	dotnet build tests
	dotnet build example

stubs/bin/libkernel32.so: stubs/kernel32.c
	mkdir -p stubs/bin
	gcc -shared -fPIC -o $@ $<

stubs/bin/libATWS.so: stubs/ATWS.c
	mkdir -p stubs/bin
	gcc -shared -fPIC -o $@ $< -lcrypto

test: all
	dotnet test tests

# The example mails to an SMTP server and notifies the push stand-in, both started here on loopback.
example: all
	/usr/bin/python3 -u -m aiosmtpd -n -l 127.0.0.1:2525 & smtp=$$!; \
	mono stubs/PushServer/bin/Debug/net48/PushServer.exe http://127.0.0.1:8090/ example-key & push=$$!; \
	sleep 3; mono example/bin/Debug/net48/Example.exe; kill $$smtp $$push
