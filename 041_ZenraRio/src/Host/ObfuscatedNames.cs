// The obfuscated name under which a field of the server host holds one of its classes (reproduced as it stands).
global using _OTajlKjcOgWs5MuMerwF4vCODaC = ServerConfigHub;
