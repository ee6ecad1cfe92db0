# make test: builds the native stand-ins, the solution and runs every test assembly under mono.
XUNIT = $(HOME)/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
export MONO_IOMAP = all
export temp = /tmp

build:
	$(MAKE) -C stubs/native
	dotnet build DeviceUpdater.slnx -nologo -v:q

test: build
	xvfb-run -a mono $(XUNIT) $(wildcard tests/*/bin/Debug/net48/*.Tests.dll) -noshadow -parallel none

.PHONY: build test
