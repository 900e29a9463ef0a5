/* Stand-in for the native _cbadisc.dll of the unmanaged-device discovery (049).
   GetHostMac answers a host's MAC address as 12 hex digits: an address of this machine gives its
   interface's address (the loopback's is all zeros), any other the kernel's ARP cache entry.
   The agent discovery (DoCBADisc) asks the suite's agents, which are not on this network: it finds
   none. PDS2 discovery is not available here. */
#include <ifaddrs.h>
#include <netinet/in.h>
#include <arpa/inet.h>
#include <stdio.h>
#include <string.h>
#include <ctype.h>

static int cancel_flag, pds2_flag;

static int copy_hex(const char *mac, char *out, int len)
{
	char hex[13];
	int n = 0;
	for (; *mac && n < 12; mac++)
		if (isxdigit((unsigned char)*mac))
			hex[n++] = (char)toupper((unsigned char)*mac);
	hex[n] = 0;
	if (n != 12 || out == NULL || len < 13)
		return 0;
	strcpy(out, hex);
	return 1;
}

static int own_mac(const char *ip, char *out, int len)
{
	struct ifaddrs *list, *it;
	char path[300], mac[64] = "";
	int found = 0;
	if (getifaddrs(&list) != 0)
		return 0;
	for (it = list; it != NULL && !found; it = it->ifa_next) {
		char text[INET_ADDRSTRLEN];
		FILE *f;
		if (it->ifa_addr == NULL || it->ifa_addr->sa_family != AF_INET)
			continue;
		inet_ntop(AF_INET, &((struct sockaddr_in *)it->ifa_addr)->sin_addr, text, sizeof text);
		if (strcmp(text, ip) != 0 && !(strncmp(ip, "127.", 4) == 0 && strncmp(text, "127.", 4) == 0))
			continue;
		snprintf(path, sizeof path, "/sys/class/net/%s/address", it->ifa_name);
		if ((f = fopen(path, "r")) != NULL) {
			found = fgets(mac, sizeof mac, f) != NULL && copy_hex(mac, out, len);
			fclose(f);
		}
	}
	freeifaddrs(list);
	return found;
}

static int arp_mac(const char *ip, char *out, int len)
{
	char line[256], addr[64], hw[64];
	unsigned flags;
	int found = 0;
	FILE *f = fopen("/proc/net/arp", "r");
	if (f == NULL)
		return 0;
	while (!found && fgets(line, sizeof line, f) != NULL)
		if (sscanf(line, "%63s %*s %x %63s", addr, &flags, hw) == 3 && strcmp(addr, ip) == 0 && (flags & 2))
			found = copy_hex(hw, out, len);
	fclose(f);
	return found;
}

int GetHostMac(const char *ip, char *mac, int len)
{
	return ip != NULL && (own_mac(ip, mac, len) || arp_mac(ip, mac, len));
}

void SetCancelScanFlag(int flag) { cancel_flag = flag; }
int InitDll(void) { return 1; }
int UnInitDll(void) { return 1; }
int EnableDoPDS2(void) { return 0; }
int SetDoPDS2Flag(int flag) { pds2_flag = flag; return 1; }
int DoCBADisc(unsigned int address) { (void)address; return !cancel_flag; }
unsigned char *GetNextMachineInfo(void) { return NULL; }
