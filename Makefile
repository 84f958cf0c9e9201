# Builds the native stand-ins into stubs/bin/ and both parts into install/, then runs the tests with
# the stand-ins in stubs/: make test

STUBS = stubs/bin/libuser32.so stubs/bin/libNTrigSensorRotation.so

test: $(STUBS)
	dotnet build GamingAssistant.slnx
	PATH="$(CURDIR)/stubs:$$PATH" LD_LIBRARY_PATH="$(CURDIR)/stubs/bin" dotnet test GamingAssistant.slnx --no-build

stubs/bin/lib%.so: stubs/%.c
	mkdir -p stubs/bin
	gcc -shared -fPIC -Wall -o $@ $<
