/*
 * Stand-in for ntlmssp.dll, the device's NTLM security provider, which keeps the accounts of
 * the FTP server. There are no such accounts here: deleting one is only reported on stdout.
 */
#include <stdio.h>

/* Form_SaveRestore.cs: no CharSet (UTF-8); the caller does not check the result. */
int NTLMDeleteUser(const char *user)
{
    printf("ntlmssp: user %s deleted\n", user != NULL ? user : "");
    fflush(stdout);
    return 0;
}
