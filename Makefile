# Builds both parts into install/ and runs the tests, with the stand-ins in stubs/: make test

test:
	PATH="$(CURDIR)/stubs:$$PATH" dotnet test GamingAssistant.slnx
