/* Stand-in for the native ndeIPMI.dll (049's IPMI scan): it asks baseboard management controllers
   over IPMI, and none is on this network, so it finds no node. */
struct umNetAddress;
int DiscoverIPMI(const struct umNetAddress *start, const struct umNetAddress *end) { (void)start; (void)end; return 0; }
int GetIPMIInfo(void *nodes, int size) { (void)nodes; (void)size; return 0; }
