/* Stand-in for the native libraries linked into the iOS player ("__Internal"): the iOS device and
   store bridge behind IOSPlatform and the PP store SDK behind PPPlatform. Each entry point hands its
   name and text arguments to the managed side (stubs/Sdk/InternalNative.cs), which does the work. */
#include <stdlib.h>
#include <stdio.h>
#include <string.h>

typedef char *(*dispatch_fn)(const char *name, const char *a, const char *b);
static dispatch_fn g_dispatch;

void StandIn_SetDispatch(dispatch_fn fn) { g_dispatch = fn; }

/* The answer is allocated by the managed side; a string result goes to the caller, who frees it. */
static char *call(const char *name, const char *a, const char *b)
{
	char *r = g_dispatch ? g_dispatch(name, a ? a : "", b ? b : "") : NULL;
	return r ? r : strdup("");
}
static void call0(const char *name, const char *a, const char *b) { free(call(name, a, b)); }
static int call_int(const char *name, const char *a) { char *r = call(name, a, NULL); int v = atoi(r); free(r); return v; }

void IOSRenameReturnToSend(void) { }
void IOSRenameReturnToDone(void) { }
char *IOS_GetVersion(void) { return call("IOS_GetVersion", NULL, NULL); }
char *IOS_GetDeviceHash(void) { return call("IOS_GetDeviceHash", NULL, NULL); }
void IOS_Buy(const char *productTag) { call0("IOS_Buy", productTag, NULL); }
void IOS_TransactionFinish(const char *transactionId) { call0("IOS_TransactionFinish", transactionId, NULL); }
void IOS_SetDeviceId(const char *did) { call0("IOS_SetValue", "did", did); }
char *IOS_GetDeviceId(void) { return call("IOS_GetValue", "did", ""); }
void IOS_DeleteTmpKey(void) { call0("IOS_SetValue", "tmpkey", ""); }
void IOS_SetTmpKey(const char *key) { call0("IOS_SetValue", "tmpkey", key); }
char *IOS_GetTmpKey(void) { return call("IOS_GetValue", "tmpkey", ""); }
void IOS_DeleteValue(const char *key) { call0("IOS_DeleteValue", key, NULL); }
char *IOS_GetValue(const char *key, const char *def) { return call("IOS_GetValue", key, def); }
void IOS_SetValue(const char *key, const char *value) { call0("IOS_SetValue", key, value); }
void IOS_SavePasswordMD5(const char *account, const char *md5) { call0("IOS_SavePasswordMD5", account, md5); }
char *IOS_GetPasswordMD5(const char *account) { return call("IOS_GetPasswordMD5", account, NULL); }
void IOS_ClearNotifications(void) { }
int IOS_StartRecord(void) { return 0; }
int IOS_StopRecord(void) { return 0; }
int IOS_StartPlay(const char *filename) { return 0; }
int IOS_StopPlay(void) { return 0; }
char *IOS_NameOfTheRecordedVoice(void) { return strdup(""); }
double IOS_RecordedTimeInterval(void) { return 0; }
int IOS_IsRecordingFinished(void) { return 1; }

void U3D_initSDK(int appId, const char *appKey, int a, int rechargeAmount, int b, int c, int d, const char *closeMsg,
	int e, int f, int g, int h, const char *sendMsgNotiClass) { call0("U3D_initSDK", sendMsgNotiClass, NULL); }
void U3D_showLoginView(void) { call0("U3D_showLoginView", NULL, NULL); }
void U3D_showCenterView(void) { }
void U3D_exchangeGoods(double price, const char *billNo, const char *billTitle, const char *roleId, int zoneId)
{
	char text[32];
	snprintf(text, sizeof text, "%.2f", price);
	call0("U3D_exchangeGoods", billNo, text);
}
void U3D_currentUserName(void) { call0("U3D_currentUserName", NULL, NULL); }
int U3D_currentUserId(void) { return call_int("U3D_currentUserId", NULL); }
void U3D_PPlogout(void) { call0("U3D_PPlogout", NULL, NULL); }
