/* Stands in for the Windows user32 and ole32 functions that the program and the Excel stand-in P/Invoke
   (MessageBox, SetForegroundWindow, GetForegroundWindow, ShowWindow, FindWindow, SendMessage,
   GetWindowPlacement; GetRunningObjectTable, CreateBindCtx, CreateItemMoniker, CreateFileMoniker).
   Mono maps "user32.dll" and "ole32.dll" onto this library with <dllmap> entries in each
   assembly's .config.
   There are no native windows here: window calls do nothing, a WM_COPYDATA message and a message
   box write their text to standard error (the box answers its default button). The running object table is a COM
   object (a C vtable) of this process: it keeps what is registered under a moniker (AddRef'd until
   revoked), finds it again by the moniker's display name, and enumerates the registered monikers.
   Item and file monikers are small C objects whose display name is "<delimiter><item>" / the path.
   SetEnumMonikerWrapper (not a Windows function) lets a managed library wrap the table's
   enumerators, see there. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <pthread.h>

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
/* No window receives a message here; the text of a WM_COPYDATA (laid out as COPYDATASTRUCT:
   a pointer-sized field, a 32-bit size, then the pointer) is written to standard error instead. */
intptr_t SendMessage(void *hWnd, uint32_t msg, intptr_t wParam, void *lParam)
{
	const struct { intptr_t data; int32_t size; const char *text; } *copyData = lParam;
	if (msg == 0x4A && copyData && copyData->text) {
		fprintf(stderr, "[WM_COPYDATA] %.*s\n", (int)copyData->size, copyData->text);
		fflush(stderr);
	}
	return 0;
}
intptr_t SendMessageA(void *hWnd, uint32_t msg, intptr_t wParam, void *lParam) { return SendMessage(hWnd, msg, wParam, lParam); }

/* ---------- ole32: COM objects as C vtables ---------- */

typedef uint16_t WCHAR; /* Mono marshals LPWStr as UTF-16 */
typedef struct Unknown { const void *vtbl; } Unknown;
typedef struct { HRESULT (*QueryInterface)(Unknown *, const GUID *, void **); uint32_t (*AddRef)(Unknown *); uint32_t (*Release)(Unknown *); } UnknownVtbl;
static Unknown *add_ref(Unknown *p) { ((const UnknownVtbl *)p->vtbl)->AddRef(p); return p; }
static void release(Unknown *p) { ((const UnknownVtbl *)p->vtbl)->Release(p); }

/* The interfaces here all have IIDs of the form {xxxxxxxx-0000-0000-C000-000000000046}. */
static int is_iid(const GUID *iid, uint32_t d1)
{
	static const uint8_t tail[8] = { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };
	return iid && iid->d1 == d1 && iid->d2 == 0 && iid->d3 == 0 && memcmp(iid->d4, tail, 8) == 0;
}
#define IID_IUnknown 0x00000000
#define IID_IBindCtx 0x0000000E
#define IID_IMoniker 0x0000000F
#define IID_IRunningObjectTable 0x00000010
#define IID_IEnumMoniker 0x00000102

static HRESULT not_implemented(void) { return E_NOTIMPL; }

/* A reference-counted object answering for IUnknown and one interface. */
typedef struct Object { Unknown base; uint32_t refs, iid; void (*destroy)(struct Object *); } Object;
static HRESULT obj_qi(Unknown *self, const GUID *iid, void **out)
{
	if (!out) return E_POINTER;
	*out = (is_iid(iid, IID_IUnknown) || is_iid(iid, ((Object *)self)->iid)) ? self : NULL;
	if (!*out) return E_NOINTERFACE;
	add_ref(self);
	return S_OK;
}
static uint32_t obj_addref(Unknown *self) { return __sync_add_and_fetch(&((Object *)self)->refs, 1); }
static uint32_t obj_release(Unknown *self)
{
	Object *o = (Object *)self;
	uint32_t refs = __sync_sub_and_fetch(&o->refs, 1);
	if (refs == 0) { if (o->destroy) o->destroy(o); free(o); }
	return refs;
}
static void *obj_new(size_t size, const void *vtbl, uint32_t iid, void (*destroy)(Object *))
{
	Object *o = calloc(1, size);
	if (o) { o->base.vtbl = vtbl; o->refs = 1; o->iid = iid; o->destroy = destroy; }
	return o;
}

/* UTF-16 strings; a returned string is malloc'd, which is CoTaskMemAlloc under Mono. */
static size_t wlen(const WCHAR *s) { size_t n = 0; while (s && s[n]) n++; return n; }
static int wequal(const WCHAR *a, const WCHAR *b) { size_t n = wlen(a); return n == wlen(b) && memcmp(a, b, n * sizeof(WCHAR)) == 0; }
static WCHAR *wconcat(const WCHAR *a, const WCHAR *b)
{
	size_t la = wlen(a), lb = wlen(b);
	WCHAR *s = malloc((la + lb + 1) * sizeof(WCHAR));
	if (!s) return NULL;
	memcpy(s, a, la * sizeof(WCHAR));
	memcpy(s + la, b, lb * sizeof(WCHAR));
	s[la + lb] = 0;
	return s;
}
/* The display name of any IMoniker (GetDisplayName is slot 20 of its vtable), or NULL. */
static WCHAR *display_name(Unknown *mk)
{
	WCHAR *name = NULL;
	if (!mk || ((HRESULT (*)(Unknown *, Unknown *, Unknown *, WCHAR **))((void *const *)mk->vtbl)[20])(mk, NULL, NULL, &name) < 0) return NULL;
	return name;
}

/* IMoniker: an item moniker ("!item") or a file moniker (the path); binds nothing itself. */
typedef struct { Object o; uint32_t mksys; WCHAR *name; } Moniker;
static void mk_destroy(Object *o) { free(((Moniker *)o)->name); }
static HRESULT mk_isequal(Unknown *self, Unknown *other)
{
	WCHAR *name = display_name(other);
	HRESULT hr = name && wequal(name, ((Moniker *)self)->name) ? S_OK : S_FALSE;
	free(name);
	return hr;
}
static HRESULT mk_hash(Unknown *self, uint32_t *hash)
{
	const WCHAR *s = ((Moniker *)self)->name;
	if (!hash) return E_POINTER;
	for (*hash = 0; *s; s++) *hash = *hash * 31 + *s;
	return S_OK;
}
static HRESULT mk_getdisplayname(Unknown *self, Unknown *bc, Unknown *left, WCHAR **out)
{
	if (!out) return E_POINTER;
	*out = wconcat(((Moniker *)self)->name, NULL);
	return *out ? S_OK : E_OUTOFMEMORY;
}
static HRESULT mk_issystemmoniker(Unknown *self, uint32_t *mksys) { if (!mksys) return E_POINTER; *mksys = ((Moniker *)self)->mksys; return S_OK; }
#define NI (void *)not_implemented
static const struct { UnknownVtbl u; void *m[20]; } mk_vtbl = {
	{ obj_qi, obj_addref, obj_release },
	{ NI, NI, NI, NI, NI, /* IPersistStream: GetClassID, IsDirty, Load, Save, GetSizeMax */
	  NI, NI, NI, NI, NI, /* BindToObject, BindToStorage, Reduce, ComposeWith, Enum */
	  (void *)mk_isequal, (void *)mk_hash, NI, NI, NI, NI, NI, /* ..., IsRunning, GetTimeOfLastChange, Inverse, CommonPrefixWith, RelativePathTo */
	  (void *)mk_getdisplayname, NI, (void *)mk_issystemmoniker }
};
static HRESULT new_moniker(uint32_t mksys, const WCHAR *delim, const WCHAR *name, Unknown **out)
{
	Moniker *mk;
	if (!out) return E_POINTER;
	*out = NULL;
	if (!name) return E_INVALIDARG;
	if (!(mk = obj_new(sizeof(Moniker), &mk_vtbl, IID_IMoniker, mk_destroy)) || !(mk->name = wconcat(delim, name))) { free(mk); return E_OUTOFMEMORY; }
	mk->mksys = mksys;
	*out = &mk->o.base;
	return S_OK;
}
HRESULT CreateItemMoniker(const WCHAR *delim, const WCHAR *item, Unknown **out) { return new_moniker(4 /* MKSYS_ITEMMONIKER */, delim, item, out); }
HRESULT CreateFileMoniker(const WCHAR *path, Unknown **out) { return new_moniker(2 /* MKSYS_FILEMONIKER */, NULL, path, out); }

/* IEnumMoniker over a snapshot of monikers */
typedef struct { Object o; uint32_t count, pos; Unknown **monikers; } Enum;
static void enum_destroy(Object *o)
{
	Enum *en = (Enum *)o;
	while (en->count) release(en->monikers[--en->count]);
	free(en->monikers);
}
static HRESULT enum_next(Unknown *self, uint32_t celt, Unknown **rgelt, uint32_t *fetched)
{
	Enum *en = (Enum *)self;
	uint32_t n = 0;
	for (; n < celt && en->pos < en->count; n++) rgelt[n] = add_ref(en->monikers[en->pos++]);
	if (fetched) *fetched = n;
	return n == celt ? S_OK : S_FALSE;
}
static HRESULT enum_skip(Unknown *self, uint32_t celt)
{
	Enum *en = (Enum *)self;
	uint32_t left = en->count - en->pos;
	en->pos += celt < left ? celt : left;
	return celt <= left ? S_OK : S_FALSE;
}
static HRESULT enum_reset(Unknown *self) { ((Enum *)self)->pos = 0; return S_OK; }
static HRESULT enum_clone(Unknown *self, Unknown **out);
static const struct { UnknownVtbl u; void *m[4]; } enum_vtbl = {
	{ obj_qi, obj_addref, obj_release },
	{ (void *)enum_next, (void *)enum_skip, (void *)enum_reset, (void *)enum_clone }
};
static HRESULT new_enum(Unknown **monikers, uint32_t count, uint32_t pos, Unknown **out)
{
	Enum *en;
	if (!out) return E_POINTER;
	*out = NULL;
	if (!(en = obj_new(sizeof(Enum), &enum_vtbl, IID_IEnumMoniker, enum_destroy)) || !(en->monikers = calloc(count + 1, sizeof(Unknown *)))) { free(en); return E_OUTOFMEMORY; }
	for (en->pos = pos; en->count < count; en->count++) en->monikers[en->count] = add_ref(monikers[en->count]);
	*out = &en->o.base;
	return S_OK;
}
static HRESULT enum_clone(Unknown *self, Unknown **out) { Enum *en = (Enum *)self; return new_enum(en->monikers, en->count, en->pos, out); }

/* Mono copies no [Out] array of interfaces back to managed code, so IEnumMoniker::Next of a C
   enumerator cannot hand a managed caller its monikers: a managed library installs a function that
   wraps each new enumerator in a managed one (whose Next takes the monikers one at a time). */
static Unknown *(*enum_wrapper)(Unknown *);
void SetEnumMonikerWrapper(Unknown *(*wrap)(Unknown *)) { enum_wrapper = wrap; }

/* IRunningObjectTable: the registrations of this process, oldest first */
typedef struct Entry { struct Entry *next; uint32_t cookie; Unknown *object, *moniker; WCHAR *name; } Entry;
static Entry *entries;
static uint32_t last_cookie;
static pthread_mutex_t rot_lock = PTHREAD_MUTEX_INITIALIZER;

/* The table lives for the whole process. */
static uint32_t static_addref(Unknown *self) { return 2; }
static uint32_t static_release(Unknown *self) { return 1; }
static HRESULT rot_qi(Unknown *self, const GUID *iid, void **out)
{
	if (!out) return E_POINTER;
	*out = (is_iid(iid, IID_IUnknown) || is_iid(iid, IID_IRunningObjectTable)) ? self : NULL;
	return *out ? S_OK : E_NOINTERFACE;
}
static HRESULT rot_register(Unknown *self, int32_t flags, Unknown *punk, Unknown *pmk, uint32_t *cookie)
{
	Entry *e, **p;
	if (!punk || !pmk || !cookie) return E_INVALIDARG;
	if (!(e = calloc(1, sizeof(Entry))) || !(e->name = display_name(pmk))) { free(e); return E_INVALIDARG; }
	e->object = add_ref(punk);
	e->moniker = add_ref(pmk);
	pthread_mutex_lock(&rot_lock);
	*cookie = e->cookie = ++last_cookie;
	for (p = &entries; *p; p = &(*p)->next) ;
	*p = e;
	pthread_mutex_unlock(&rot_lock);
	return S_OK;
}
static HRESULT rot_revoke(Unknown *self, uint32_t cookie)
{
	Entry *e, **p;
	pthread_mutex_lock(&rot_lock);
	for (p = &entries; *p && (*p)->cookie != cookie; p = &(*p)->next) ;
	if ((e = *p)) *p = e->next;
	pthread_mutex_unlock(&rot_lock);
	if (!e) return E_INVALIDARG;
	release(e->object);
	release(e->moniker);
	free(e->name);
	free(e);
	return S_OK;
}
/* The object registered under a moniker of the same display name, AddRef'd, or NULL. */
static Unknown *rot_find(Unknown *pmk)
{
	Entry *e;
	Unknown *found = NULL;
	WCHAR *name = display_name(pmk);
	pthread_mutex_lock(&rot_lock);
	for (e = entries; name && e && !found; e = e->next)
		if (wequal(e->name, name)) found = add_ref(e->object);
	pthread_mutex_unlock(&rot_lock);
	free(name);
	return found;
}
static HRESULT rot_isrunning(Unknown *self, Unknown *pmk)
{
	Unknown *found = rot_find(pmk);
	if (!found) return S_FALSE;
	release(found);
	return S_OK;
}
static HRESULT rot_getobject(Unknown *self, Unknown *pmk, Unknown **out)
{
	if (!out) return E_POINTER;
	*out = rot_find(pmk);
	return *out ? S_OK : MK_E_UNAVAILABLE;
}
static HRESULT rot_notechangetime(Unknown *self, uint32_t cookie, void *filetime) { return E_NOTIMPL; }
static HRESULT rot_gettimeoflastchange(Unknown *self, Unknown *pmk, void *filetime) { return MK_E_UNAVAILABLE; }
static HRESULT rot_enumrunning(Unknown *self, Unknown **out)
{
	Entry *e;
	uint32_t n = 0;
	Unknown **monikers;
	HRESULT hr = E_OUTOFMEMORY;
	pthread_mutex_lock(&rot_lock);
	for (e = entries; e; e = e->next) n++;
	if ((monikers = malloc((n + 1) * sizeof(Unknown *)))) {
		for (n = 0, e = entries; e; e = e->next) monikers[n++] = e->moniker;
		hr = new_enum(monikers, n, 0, out);
	}
	pthread_mutex_unlock(&rot_lock);
	free(monikers);
	if (hr == S_OK && enum_wrapper) {
		Unknown *native = *out;
		*out = enum_wrapper(native);
		release(native);
	}
	return hr;
}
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
typedef struct { Object o; BIND_OPTS opts; } BindCtx;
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
	{ obj_qi, obj_addref, obj_release },
	{ (void *)bc_bound, (void *)bc_bound, (void *)bc_releasebound, (void *)bc_setopts, (void *)bc_getopts,
	  (void *)bc_getrot, (void *)bc_regparam, (void *)bc_getparam, (void *)bc_enumparam, (void *)bc_revokeparam }
};

HRESULT CreateBindCtx(uint32_t reserved, Unknown **out)
{
	BindCtx *bc;
	if (!out) return E_POINTER;
	*out = NULL;
	if (reserved != 0) return E_INVALIDARG;
	if (!(bc = obj_new(sizeof(BindCtx), &bc_vtbl, IID_IBindCtx, NULL))) return E_OUTOFMEMORY;
	bc->opts.cbStruct = sizeof(BIND_OPTS);
	bc->opts.grfMode = 2; /* STGM_READWRITE */
	*out = &bc->o.base;
	return S_OK;
}
