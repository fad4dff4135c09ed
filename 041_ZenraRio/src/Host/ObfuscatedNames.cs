// The obfuscated names under which the server host's fields hold two of its classes (reproduced as they stand).
global using _OTajlKjcOgWs5MuMerwF4vCODaC = ServerConfigHub;
global using _VRZ5rO5fBPamed4llPPda6cLEH6 = ArchiveWriter;
