# Builds both parts into install/ and runs the tests: make test

test:
	dotnet test GamingAssistant.slnx
