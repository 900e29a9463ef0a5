// System.DirectoryServices comes from the stand-in in stubs/DirectoryServices, whose searcher takes
// Protocols' SearchScope (the same values as the framework's System.DirectoryServices.SearchScope).
global using SearchScope = System.DirectoryServices.Protocols.SearchScope;
// The dialog's fingerprint steps name FingerPrint's own callback type without its class.
global using FingerPrintEventHandler = _DiscDll.FingerPrint.FingerPrintEventHandler;
