/* Stands in for the Windows user32 and ole32 functions that the program P/Invokes
   (MessageBox, SetForegroundWindow, GetForegroundWindow, ShowWindow, FindWindow, SendMessage,
   GetWindowPlacement; GetRunningObjectTable, CreateBindCtx). Mono maps "user32.dll" and
   "ole32.dll" onto this library with <dllmap> entries in each assembly's .config.
   There are no native windows here: window calls do nothing, a message box writes its caption
   and text to standard error and answers its default button, and the running object table
   is an empty COM object (a C vtable) whose enumerator yields no monikers. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>

typedef int32_t HRESULT;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;
typedef struct { int32_t cbStruct, grfFlags, grfMode, dwTickCountDeadline; } BIND_OPTS;

#define S_OK 0
#define S_FALSE 1
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_POINTER ((HRESULT)0x80004003)
#define E_FAIL ((HRESULT)0x80004005)
#define E_INVALIDARG ((HRESULT)0x80070057)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define MK_E_UNAVAILABLE ((HRESULT)0x800401E3)

/* ---------- user32 ---------- */

/* Buttons of each MB_ type (low four bits), in the order Windows shows them. */
static const int mb_buttons[7][3] = {
	{ 1, 0, 0 },    /* MB_OK: IDOK */
	{ 1, 2, 0 },    /* MB_OKCANCEL: IDOK, IDCANCEL */
	{ 3, 4, 5 },    /* MB_ABORTRETRYIGNORE: IDABORT, IDRETRY, IDIGNORE */
	{ 6, 7, 2 },    /* MB_YESNOCANCEL: IDYES, IDNO, IDCANCEL */
	{ 6, 7, 0 },    /* MB_YESNO: IDYES, IDNO */
	{ 4, 2, 0 },    /* MB_RETRYCANCEL: IDRETRY, IDCANCEL */
	{ 2, 10, 11 }   /* MB_CANCELTRYCONTINUE: IDCANCEL, IDTRYAGAIN, IDCONTINUE */
};

int MessageBox(uint32_t hWnd, const char *text, const char *caption, uint32_t type)
{
	unsigned kind = type & 0xF, def = (type >> 8) & 0xF;
	int answer;
	fprintf(stderr, "[%s] %s\n", caption ? caption : "", text ? text : "");
	fflush(stderr);
	if (kind > 6) return 1;
	/* MB_DEFBUTTON1..4 pick the button; one that does not exist falls back to the first. */
	answer = def < 3 ? mb_buttons[kind][def] : 0;
	return answer ? answer : mb_buttons[kind][0];
}
int MessageBoxA(uint32_t hWnd, const char *text, const char *caption, uint32_t type) { return MessageBox(hWnd, text, caption, type); }

uint32_t GetForegroundWindow(void) { return 0; }
int SetForegroundWindow(void *hWnd) { return 0; }
int ShowWindow(void *hWnd, int nCmdShow) { return 0; }
void *FindWindow(const char *className, const char *windowName) { return NULL; }
void *FindWindowA(const char *className, const char *windowName) { return NULL; }
/* No window exists, so the placement is left as the caller filled it and FALSE is returned. */
int GetWindowPlacement(void *hWnd, void *placement) { return 0; }
intptr_t SendMessage(void *hWnd, uint32_t msg, intptr_t wParam, void *lParam) { return 0; }
intptr_t SendMessageA(void *hWnd, uint32_t msg, intptr_t wParam, void *lParam) { return 0; }

/* ---------- ole32: COM objects as C vtables ---------- */

typedef struct Unknown { const void *vtbl; } Unknown;
typedef struct { HRESULT (*QueryInterface)(Unknown *, const GUID *, void **); uint32_t (*AddRef)(Unknown *); uint32_t (*Release)(Unknown *); } UnknownVtbl;

/* The interfaces here all have IIDs of the form {xxxxxxxx-0000-0000-C000-000000000046}. */
static int is_iid(const GUID *iid, uint32_t d1)
{
	static const uint8_t tail[8] = { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };
	return iid && iid->d1 == d1 && iid->d2 == 0 && iid->d3 == 0 && memcmp(iid->d4, tail, 8) == 0;
}
#define IID_IUnknown 0x00000000
#define IID_IBindCtx 0x0000000E
#define IID_IRunningObjectTable 0x00000010
#define IID_IEnumMoniker 0x00000102

/* Static objects (the table and its enumerator) live for the whole process. */
static uint32_t static_addref(Unknown *self) { return 2; }
static uint32_t static_release(Unknown *self) { return 1; }

/* IEnumMoniker over an empty set */
static HRESULT enum_qi(Unknown *self, const GUID *iid, void **out);
static HRESULT enum_next(Unknown *self, uint32_t celt, void **rgelt, uint32_t *fetched)
{
	if (fetched) *fetched = 0;
	return celt == 0 ? S_OK : S_FALSE;
}
static HRESULT enum_skip(Unknown *self, uint32_t celt) { return celt == 0 ? S_OK : S_FALSE; }
static HRESULT enum_reset(Unknown *self) { return S_OK; }
static HRESULT enum_clone(Unknown *self, Unknown **out) { if (!out) return E_POINTER; *out = self; return S_OK; }
static const struct { UnknownVtbl u; void *m[4]; } enum_vtbl = {
	{ enum_qi, static_addref, static_release },
	{ (void *)enum_next, (void *)enum_skip, (void *)enum_reset, (void *)enum_clone }
};
static Unknown empty_enum = { &enum_vtbl };
static HRESULT enum_qi(Unknown *self, const GUID *iid, void **out)
{
	if (!out) return E_POINTER;
	*out = (is_iid(iid, IID_IUnknown) || is_iid(iid, IID_IEnumMoniker)) ? self : NULL;
	return *out ? S_OK : E_NOINTERFACE;
}

/* IRunningObjectTable with nothing registered */
static HRESULT rot_qi(Unknown *self, const GUID *iid, void **out)
{
	if (!out) return E_POINTER;
	*out = (is_iid(iid, IID_IUnknown) || is_iid(iid, IID_IRunningObjectTable)) ? self : NULL;
	return *out ? S_OK : E_NOINTERFACE;
}
static HRESULT rot_register(Unknown *self, int32_t flags, Unknown *punk, Unknown *pmk, uint32_t *cookie) { return E_NOTIMPL; }
static HRESULT rot_revoke(Unknown *self, uint32_t cookie) { return E_INVALIDARG; }
static HRESULT rot_isrunning(Unknown *self, Unknown *pmk) { return S_FALSE; }
static HRESULT rot_getobject(Unknown *self, Unknown *pmk, Unknown **out) { if (out) *out = NULL; return MK_E_UNAVAILABLE; }
static HRESULT rot_notechangetime(Unknown *self, uint32_t cookie, void *filetime) { return E_INVALIDARG; }
static HRESULT rot_gettimeoflastchange(Unknown *self, Unknown *pmk, void *filetime) { return MK_E_UNAVAILABLE; }
static HRESULT rot_enumrunning(Unknown *self, Unknown **out) { if (!out) return E_POINTER; *out = &empty_enum; return S_OK; }
static const struct { UnknownVtbl u; void *m[7]; } rot_vtbl = {
	{ rot_qi, static_addref, static_release },
	{ (void *)rot_register, (void *)rot_revoke, (void *)rot_isrunning, (void *)rot_getobject,
	  (void *)rot_notechangetime, (void *)rot_gettimeoflastchange, (void *)rot_enumrunning }
};
static Unknown running_object_table = { &rot_vtbl };

HRESULT GetRunningObjectTable(uint32_t reserved, Unknown **out)
{
	if (!out) return E_POINTER;
	*out = &running_object_table;
	return S_OK;
}

/* IBindCtx: keeps its bind options; binds nothing and holds no objects */
typedef struct { Unknown base; uint32_t refs; BIND_OPTS opts; } BindCtx;
static HRESULT bc_qi(Unknown *self, const GUID *iid, void **out)
{
	if (!out) return E_POINTER;
	*out = (is_iid(iid, IID_IUnknown) || is_iid(iid, IID_IBindCtx)) ? self : NULL;
	if (!*out) return E_NOINTERFACE;
	((BindCtx *)self)->refs++;
	return S_OK;
}
static uint32_t bc_addref(Unknown *self) { return ++((BindCtx *)self)->refs; }
static uint32_t bc_release(Unknown *self)
{
	uint32_t refs = --((BindCtx *)self)->refs;
	if (refs == 0) free(self);
	return refs;
}
static HRESULT bc_bound(Unknown *self, Unknown *punk) { return S_OK; }
static HRESULT bc_releasebound(Unknown *self) { return S_OK; }
static HRESULT bc_setopts(Unknown *self, const BIND_OPTS *o)
{
	if (!o || o->cbStruct < (int32_t)sizeof(BIND_OPTS)) return E_INVALIDARG;
	((BindCtx *)self)->opts = *o;
	((BindCtx *)self)->opts.cbStruct = sizeof(BIND_OPTS);
	return S_OK;
}
static HRESULT bc_getopts(Unknown *self, BIND_OPTS *o)
{
	if (!o || o->cbStruct < (int32_t)sizeof(BIND_OPTS)) return E_INVALIDARG;
	*o = ((BindCtx *)self)->opts;
	return S_OK;
}
static HRESULT bc_getrot(Unknown *self, Unknown **out) { return GetRunningObjectTable(0, out); }
static HRESULT bc_regparam(Unknown *self, const void *key, Unknown *punk) { return E_NOTIMPL; }
static HRESULT bc_getparam(Unknown *self, const void *key, Unknown **out) { if (out) *out = NULL; return E_FAIL; }
static HRESULT bc_enumparam(Unknown *self, Unknown **out) { if (out) *out = NULL; return E_NOTIMPL; }
static HRESULT bc_revokeparam(Unknown *self, const void *key) { return S_FALSE; }
static const struct { UnknownVtbl u; void *m[10]; } bc_vtbl = {
	{ bc_qi, bc_addref, bc_release },
	{ (void *)bc_bound, (void *)bc_bound, (void *)bc_releasebound, (void *)bc_setopts, (void *)bc_getopts,
	  (void *)bc_getrot, (void *)bc_regparam, (void *)bc_getparam, (void *)bc_enumparam, (void *)bc_revokeparam }
};

HRESULT CreateBindCtx(uint32_t reserved, Unknown **out)
{
	BindCtx *bc;
	if (!out) return E_POINTER;
	*out = NULL;
	if (reserved != 0) return E_INVALIDARG;
	if (!(bc = calloc(1, sizeof(BindCtx)))) return E_OUTOFMEMORY;
	bc->base.vtbl = &bc_vtbl;
	bc->refs = 1;
	bc->opts.cbStruct = sizeof(BIND_OPTS);
	bc->opts.grfMode = 2; /* STGM_READWRITE */
	*out = &bc->base;
	return S_OK;
}
