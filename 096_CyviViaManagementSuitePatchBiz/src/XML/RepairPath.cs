namespace CyviVia.ManagementSuite.PatchBiz.XML
{
}
