/*
 * Stand-in for a Pelco-D PTZ keyboard (a device) on a serial line. It opens a pseudo-terminal,
 * prints the path of its slave side (the "COM port" that the controller opens) on the first line
 * of stdout, then turns each line of stdin into one 7-byte Pelco-D frame written to the line:
 *   left|right|up|down SPEED     pan or tilt at SPEED (0..63, 64 = turbo)
 *   zoomin | zoomout | focusnear | focusfar
 *   camera N                     extended command 7 with data N
 *   stop                         all-zero command and data (joystick released)
 *   raw B0 B1 B2 B3 B4 B5 B6     seven bytes as given (hex)
 * Frame: FF, address (argv[1], default 1), command 1, command 2, data 1, data 2, checksum (sum of
 * bytes 1..5 modulo 256). It prints "sent" after each frame and exits at the end of stdin.
 */
#define _XOPEN_SOURCE 600
#define _DEFAULT_SOURCE
#include <fcntl.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <unistd.h>

static int master;
static unsigned char address = 1;

static void send_frame(unsigned char c1, unsigned char c2, unsigned char d1, unsigned char d2)
{
    unsigned char f[7] = {0xFF, address, c1, c2, d1, d2, 0};
    f[6] = (unsigned char)(f[1] + f[2] + f[3] + f[4] + f[5]);
    if (write(master, f, sizeof f) != sizeof f)
        perror("write");
    printf("sent\n");
    fflush(stdout);
}

int main(int argc, char **argv)
{
    if (argc > 1)
        address = (unsigned char)atoi(argv[1]);
    master = posix_openpt(O_RDWR | O_NOCTTY);
    if (master < 0 || grantpt(master) || unlockpt(master)) {
        perror("pty");
        return 1;
    }
    struct termios t;
    if (tcgetattr(master, &t) == 0) {
        cfmakeraw(&t);
        tcsetattr(master, TCSANOW, &t);
    }
    printf("%s\n", ptsname(master));
    fflush(stdout);

    char line[256], cmd[32];
    unsigned int v[7];
    while (fgets(line, sizeof line, stdin)) {
        int n = 0;
        if (sscanf(line, "%31s %u", cmd, &v[0]) < 1)
            continue;
        unsigned char speed = (unsigned char)v[0];
        if (!strcmp(cmd, "left")) send_frame(0, 0x04, speed, 0);
        else if (!strcmp(cmd, "right")) send_frame(0, 0x02, speed, 0);
        else if (!strcmp(cmd, "up")) send_frame(0, 0x08, 0, speed);
        else if (!strcmp(cmd, "down")) send_frame(0, 0x10, 0, speed);
        else if (!strcmp(cmd, "zoomin")) send_frame(0, 0x20, 0, 0);
        else if (!strcmp(cmd, "zoomout")) send_frame(0, 0x40, 0, 0);
        else if (!strcmp(cmd, "focusnear")) send_frame(0x01, 0, 0, 0);
        else if (!strcmp(cmd, "focusfar")) send_frame(0, 0x80, 0, 0);
        else if (!strcmp(cmd, "camera")) send_frame(0, 0x07, 0, speed);
        else if (!strcmp(cmd, "stop")) send_frame(0, 0, 0, 0);
        else if (!strcmp(cmd, "raw") && (n = sscanf(line, "%*s %x %x %x %x %x %x %x", &v[0], &v[1], &v[2], &v[3], &v[4], &v[5], &v[6])) == 7) {
            unsigned char f[7];
            for (int i = 0; i < 7; i++) f[i] = (unsigned char)v[i];
            if (write(master, f, 7) != 7) perror("write");
            printf("sent\n");
            fflush(stdout);
        } else
            fprintf(stderr, "unknown: %s", line);
    }
    /* Give the reader time to take the last frames before the line goes away. */
    sleep(1);
    close(master);
    return 0;
}
