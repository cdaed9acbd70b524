// The namespace veltalix is ly under another name (and veltalix.ui is ly.ui): callers that still
// write veltalix.X reach ly.X through this alias.
global using veltalix = ly;
