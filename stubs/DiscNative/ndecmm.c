/* Stand-in for the native ndeCMM.dll (049's chassis management module scan): no chassis module is
   on this network, so it finds no node. */
struct umNetAddress;
int DiscoverCMM(const struct umNetAddress *start, const struct umNetAddress *end, void *event) { (void)start; (void)end; (void)event; return 0; }
int GetCMMInfo(void *node, int index) { (void)node; (void)index; return 0; }
void ExitCMMInfo(void) { }
