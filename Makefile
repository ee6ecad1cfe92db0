# make test: builds the native stand-ins, the solution and runs every test assembly under mono,
# each in its own process (the DeviceUpdater tests with the runner copied beside the program).
XUNIT = $(HOME)/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe
export MONO_IOMAP = all
export temp = /tmp

build:
	$(MAKE) -C stubs/native
	dotnet build DeviceUpdater.slnx -nologo -v:q

test: build
	@status=0; for dll in tests/*/bin/Debug/net48/*.Tests.dll; do \
	  runner=$$(dirname $$dll)/xunit.console.exe; [ -f $$runner ] || runner=$(XUNIT); \
	  xvfb-run -a mono $$runner $$dll -noshadow -parallel none || status=1; \
	done; exit $$status

.PHONY: build test
