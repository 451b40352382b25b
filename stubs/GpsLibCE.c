/*
 * Stand-in for GpsLibCE, the native map-view engine behind GpsViewNET (a renderer that cannot be had
 * here), and for oleaut32's SysFreeString (mapped to this library by GpsViewNET.dll.config).
 * It draws nothing. It keeps what is set on its objects and gives it back:
 * - one handle table for all kinds (viewer, draw objects, styles, layers, map library, points, positions);
 * - *_New / Viewer_New* create an object with one reference, *_Delete releases one, getters that hand out
 *   an existing object add one (every handle returned is wrapped, and later deleted, by the managed side);
 * - a generic property store per object, keyed by the property name of the entry point;
 * - an error number and text per object (the error handle is the object's own handle), cleared by the
 *   next call on that object;
 * - strings come back as BSTRs (length-prefixed UTF-16) that SysFreeString frees;
 * - Refresh_Wait blocks until Viewer_Update/UpdateAsync or Viewer_Close wakes it.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

typedef uint16_t u16;
enum { T_I, T_D, T_S, T_H };
enum { ICON = 1, LINE, ELLIPSE, RECTANGLE, LABEL, MAP_SHAPE, MAP_SHAPE_FILE };

typedef struct prop { char key[24]; int t; union { int64_t i; double d; u16 *s; } v; struct prop *next; } prop;
typedef struct list { int n, cap; int32_t *h; } list;
typedef struct obj { int refs, err; char desc[300]; prop *props; list items, icons; } obj;

static obj **tab;
static int ntab = 1;	/* handle 0 is "none" */
static pthread_mutex_t mx;
static pthread_cond_t cv = PTHREAD_COND_INITIALIZER;
static pthread_once_t once = PTHREAD_ONCE_INIT;

static void init(void)
{
	pthread_mutexattr_t a;
	pthread_mutexattr_init(&a);
	pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
	pthread_mutex_init(&mx, &a);
}
static void lock(void) { pthread_once(&once, init); pthread_mutex_lock(&mx); }
static void unlock(void) { pthread_mutex_unlock(&mx); }

/* ---- handle table and references ---- */
static obj *find(int32_t h) { return h > 0 && h < ntab ? tab[h] : NULL; }
static obj *use(int32_t h) { obj *o = find(h); if (o) o->err = 0; return o; }	/* a call clears the error */

static int32_t create(void)
{
	lock();
	if ((ntab & (ntab - 1)) == 0) tab = realloc(tab, sizeof(obj *) * (ntab * 2));
	tab[ntab] = calloc(1, sizeof(obj));
	tab[ntab]->refs = 1;
	int32_t h = ntab++;
	unlock();
	return h;
}
static int32_t ref(int32_t h) { lock(); obj *o = find(h); if (o) o->refs++; unlock(); return o ? h : 0; }
static void rel(int32_t h)
{
	lock();
	obj *o = find(h);
	if (o && --o->refs == 0) {
		tab[h] = NULL;
		for (prop *p = o->props, *n; p; p = n) {
			n = p->next;
			if (p->t == T_S) free(p->v.s);
			if (p->t == T_H) rel((int32_t)p->v.i);
			free(p);
		}
		for (int i = 0; i < o->items.n; i++) rel(o->items.h[i]);
		for (int i = 0; i < o->icons.n; i++) rel(o->icons.h[i]);
		free(o->items.h); free(o->icons.h); free(o);
	}
	unlock();
}
static void seterr(int32_t h, int num, const char *desc)
{
	lock(); obj *o = find(h); if (o) { o->err = num; snprintf(o->desc, sizeof o->desc, "%s", desc); } unlock();
}

/* ---- property store ---- */
static prop *slot(int32_t h, const char *key, int t, int make)
{
	obj *o = find(h);
	if (!o) return NULL;
	for (prop *p = o->props; p; p = p->next) if (!strcmp(p->key, key)) return p;
	if (!make) return NULL;
	prop *p = calloc(1, sizeof(prop));
	snprintf(p->key, sizeof p->key, "%s", key);
	p->t = t; p->next = o->props; o->props = p;
	return p;
}
static int64_t get_i(int32_t h, const char *k) { lock(); use(h); prop *p = slot(h, k, T_I, 0); int64_t r = p ? p->v.i : 0; unlock(); return r; }
static void set_i(int32_t h, const char *k, int64_t v) { lock(); use(h); prop *p = slot(h, k, T_I, 1); if (p) p->v.i = v; unlock(); }
static void get_d(int32_t h, const char *k, double *v) { lock(); use(h); prop *p = slot(h, k, T_D, 0); *v = p ? p->v.d : 0; unlock(); }
static void set_d(int32_t h, const char *k, const double *v) { lock(); use(h); prop *p = slot(h, k, T_D, 1); if (p) p->v.d = *v; unlock(); }

static size_t ulen(const u16 *s) { size_t n = 0; while (s && s[n]) n++; return n; }
static u16 *udup(const u16 *s) { size_t n = ulen(s); u16 *d = malloc((n + 1) * 2); memcpy(d, s, n * 2); d[n] = 0; return d; }
static int ueq(const u16 *a, const u16 *b) { size_t n = ulen(a); return a && b && n == ulen(b) && !memcmp(a, b, n * 2); }
static void set_s(int32_t h, const char *k, const u16 *s)
{
	lock(); use(h); prop *p = slot(h, k, T_S, 1);
	if (p) { free(p->v.s); p->v.s = s ? udup(s) : NULL; }
	unlock();
}
static const u16 *peek_s(int32_t h, const char *k) { prop *p = slot(h, k, T_S, 0); return p ? p->v.s : NULL; }
static u16 *bstr(const u16 *s)
{
	size_t n = ulen(s);
	uint32_t *b = malloc(4 + n * 2 + 2);
	b[0] = (uint32_t)(n * 2);
	memcpy(b + 1, s, n * 2);
	((u16 *)(b + 1))[n] = 0;
	return (u16 *)(b + 1);
}
static void get_s(int32_t h, const char *k, u16 **out) { lock(); use(h); const u16 *s = peek_s(h, k); *out = s ? bstr(s) : NULL; unlock(); }

/* object-valued property: the object holds one reference, the getter hands out another */
static int32_t peek_h(int32_t h, const char *k) { prop *p = slot(h, k, T_H, 0); return p ? (int32_t)p->v.i : 0; }
static void set_h(int32_t h, const char *k, int32_t v)
{
	lock(); use(h);
	prop *p = slot(h, k, T_H, 1);
	if (p) { int32_t old = (int32_t)p->v.i; p->v.i = ref(v); rel(old); }
	unlock();
}
static int32_t get_h(int32_t h, const char *k, int make)	/* make: an unset style comes into being on first read */
{
	lock(); use(h);
	int32_t r = peek_h(h, k);
	if (!r && make && find(h)) { r = create(); set_h(h, k, r); rel(r); }
	r = ref(r);
	unlock();
	return r;
}

/* ---- lists (items: the viewer's draw objects, Layers' layers, MapLib's maps; icons: MapLib's icons); each entry holds a reference ---- */
static list *lst(int32_t h, int icons) { obj *o = find(h); return o ? (icons ? &o->icons : &o->items) : NULL; }
static int indexof(list *l, int32_t v) { for (int i = 0; l && i < l->n; i++) if (l->h[i] == v) return i; return -1; }
static void append(list *l, int32_t v)
{
	if (l->n == l->cap) l->h = realloc(l->h, sizeof(int32_t) * (l->cap = l->cap * 2 + 4));
	l->h[l->n++] = ref(v);
}
static void removeat(list *l, int i) { int32_t v = l->h[i]; memmove(l->h + i, l->h + i + 1, sizeof(int32_t) * (--l->n - i)); rel(v); }
static void moveto(list *l, int i, int to)
{
	if (i < 0 || to < 0 || to >= l->n) return;
	int32_t v = l->h[i];
	memmove(l->h + i, l->h + i + 1, sizeof(int32_t) * (l->n - i - 1));
	memmove(l->h + to + 1, l->h + to, sizeof(int32_t) * (l->n - 1 - to));
	l->h[to] = v;
}
static int32_t item(int32_t h, int icons, int i) { lock(); use(h); list *l = lst(h, icons); int32_t r = l && i >= 0 && i < l->n ? ref(l->h[i]) : 0; unlock(); return r; }
static int32_t byname(int32_t h, int icons, const u16 *name)
{
	lock(); use(h); list *l = lst(h, icons); int32_t r = 0;
	for (int i = 0; l && i < l->n && !r; i++) if (ueq(peek_s(l->h[i], "Name"), name)) r = ref(l->h[i]);
	unlock(); return r;
}
static int32_t count(int32_t h, int icons) { lock(); use(h); list *l = lst(h, icons); int r = l ? l->n : 0; unlock(); return r; }
static void drop(int32_t h, int icons, int32_t v) { lock(); use(h); list *l = lst(h, icons); int i = indexof(l, v); if (i >= 0) removeat(l, i); unlock(); }
static int32_t index_in(int32_t h, int32_t v) { lock(); use(h); int r = indexof(lst(h, 0), v); unlock(); return r; }
static void move_in(int32_t h, int32_t v, int32_t i) { lock(); use(h); list *l = lst(h, 0); if (l) moveto(l, indexof(l, v), i); unlock(); }
/* the object of that name in the list under list_key becomes active_key; the active one is given */
static int32_t active(int32_t h, const char *list_key, const char *active_key, const u16 *name)
{
	lock();
	if (name) { int32_t o = byname(peek_h(h, list_key), 0, name); if (o) set_h(h, active_key, o); rel(o); }
	int32_t r = get_h(h, active_key, 0);
	unlock(); return r;
}

/* ---- generic entry points, by property name ---- */
#define DEL(P)      void P##_Delete(int32_t h) { rel(h); } int32_t P##_GetErrHandle(int32_t h) { return h; }
#define NEW(P)      int32_t P##_New(void) { return create(); }
#define GI(P, N)    int32_t P##_Get##N(int32_t h) { return (int32_t)get_i(h, #N); }
#define I(P, N)     GI(P, N) void P##_Set##N(int32_t h, int32_t v) { set_i(h, #N, v); }
#define S16(P, N)   int16_t P##_Get##N(int32_t h) { return (int16_t)get_i(h, #N); } void P##_Set##N(int32_t h, int16_t v) { set_i(h, #N, v); }
#define D(P, N)     void P##_Get##N(int32_t h, double *v) { get_d(h, #N, v); } void P##_Set##N(int32_t h, double *v) { set_d(h, #N, v); }
#define GS(P, N)    void P##_Get##N(int32_t h, u16 **v) { get_s(h, #N, v); }
#define S(P, N)     GS(P, N) int32_t P##_Set##N(int32_t h, const u16 *v) { set_s(h, #N, v); return 0; }
#define GH(P, N, M) int32_t P##_Get##N(int32_t h) { return get_h(h, #N, M); }
#define H(P, N, M)  GH(P, N, M) void P##_Set##N(int32_t h, int32_t v) { set_h(h, #N, v); }
#define NODE(P)     int32_t P##_GetNodeTemplate(int32_t h, int32_t *t) { *t = (int32_t)get_i(h, "NodeType"); return get_h(h, "Node", 0); } \
	void P##_SetNodeTemplate(int32_t h, int32_t o, int32_t t) { set_h(h, "Node", o); set_i(h, "NodeType", t); }
#define DRAW(P)     DEL(P) I(P, ID) H(P, Position, 1) I(P, OffsetX) I(P, OffsetY)

DEL(Point) NEW(Point) I(Point, X) I(Point, Y)
void Point_GetDoubleX(int32_t h, double *v) { *v = (double)get_i(h, "X"); }
void Point_GetDoubleY(int32_t h, double *v) { *v = (double)get_i(h, "Y"); }

DEL(Pen) NEW(Pen) S16(Pen, Red) S16(Pen, Green) S16(Pen, Blue) S16(Pen, Width) I(Pen, Style)
DEL(Brush) NEW(Brush) S16(Brush, Red) S16(Brush, Green) S16(Brush, Blue) I(Brush, Transparent) I(Brush, Style)
DEL(TextFont) NEW(TextFont) I(TextFont, Bold) I(TextFont, Italic) H(TextFont, Color, 1) S(TextFont, Face) D(TextFont, Size)
DEL(LabelTemplate) NEW(LabelTemplate) I(LabelTemplate, Overlapping) I(LabelTemplate, Duplicates) I(LabelTemplate, Transparency)
	H(LabelTemplate, Background, 1) H(LabelTemplate, Border, 1) H(LabelTemplate, TextFont, 1) I(LabelTemplate, ColumnIndex)

DRAW(Icon) GI(Icon, Height) GI(Icon, Width) GS(Icon, Name) D(Icon, Zoom) D(Icon, Rotation)
NEW(Line) DEL(Line) I(Line, ID) H(Line, Position1, 1) H(Line, Position2, 1) H(Line, Pen, 1)
DRAW(Ellipse) I(Ellipse, Height) I(Ellipse, Width) H(Ellipse, Brush, 1) H(Ellipse, Pen, 1)
DRAW(Rectangle) I(Rectangle, Height) I(Rectangle, Width) H(Rectangle, Position1, 1) H(Rectangle, Position2, 1)
	H(Rectangle, Brush, 1) H(Rectangle, Pen, 1)
DRAW(Label) I(Label, Height) I(Label, Width) H(Label, Brush, 1) H(Label, Pen, 1) I(Label, AlignX) I(Label, AlignY)
	S(Label, Text) H(Label, TextFont, 1) I(Label, TextHAlign) I(Label, TextVAlign)
DRAW(MapShape) H(MapShape, Background, 1) H(MapShape, Border, 1) GI(MapShape, Shape) I(MapShape, AlignX) I(MapShape, AlignY) NODE(MapShape)
DEL(MapShapeFile) I(MapShapeFile, ID) H(MapShapeFile, Background, 1) H(MapShapeFile, Border, 1) D(MapShapeFile, Resolution)
	GI(MapShapeFile, ShapeFile) H(MapShapeFile, LabelTemplate, 1) I(MapShapeFile, ShowLabels) NODE(MapShapeFile)

int32_t MapShape_GetNodeObject(int32_t h, int32_t node, int32_t *t)
{
	char k[24], kt[24];
	snprintf(k, sizeof k, "Node%d", node); snprintf(kt, sizeof kt, "NodeType%d", node);
	*t = (int32_t)get_i(h, kt);
	return get_h(h, k, 0);
}
void MapShape_SetNodeObject(int32_t h, int32_t node, int32_t o, int32_t t)
{
	char k[24], kt[24];
	snprintf(k, sizeof k, "Node%d", node); snprintf(kt, sizeof kt, "NodeType%d", node);
	set_h(h, k, o); set_i(h, kt, t);
}

/* ---- layers ---- */
DEL(Layers)
int32_t Layers_GetCount(int32_t h) { return count(h, 0); }
void Layers_DeleteLayer(int32_t h, int32_t layer) { drop(h, 0, layer); }
int32_t Layers_GetByIndex(int32_t h, int32_t i) { return item(h, 0, i); }
int32_t Layers_GetByName(int32_t h, const u16 *name) { return byname(h, 0, name); }
int32_t Layers_GetIndex(int32_t h, int32_t layer) { return index_in(h, layer); }
void Layers_SetIndex(int32_t h, int32_t layer, int32_t i) { move_in(h, layer, i); }
int32_t Layers_NewLayer(int32_t h, const u16 *name)
{
	lock(); use(h);
	int32_t r = 0;
	if (find(h)) {
		r = create();
		set_s(r, "Name", name); set_i(r, "Enabled", 1); set_i(r, "Viewer", get_i(h, "Viewer"));
		append(lst(h, 0), r);
	}
	unlock(); return r;
}

DEL(Layer) GS(Layer, Name) I(Layer, Enabled) I(Layer, BufferMode)
int32_t Layer_IsObjectOnLayer(int32_t h, int32_t o) { lock(); use(h); int r = h && peek_h(o, "Layer") == h; unlock(); return r; }
void Layer_Clear(int32_t h)
{
	lock(); use(h);
	list *l = lst((int32_t)get_i(h, "Viewer"), 0);
	for (int i = l ? l->n - 1 : -1; i >= 0; i--) if (peek_h(l->h[i], "Layer") == h) removeat(l, i);
	unlock();
}
void Layer_GetTransparentColor(int32_t h, int16_t *r, int16_t *g, int16_t *b)
{
	*r = (int16_t)get_i(h, "TransparentR"); *g = (int16_t)get_i(h, "TransparentG"); *b = (int16_t)get_i(h, "TransparentB");
}
void Layer_SetTransparentColor(int32_t h, int32_t r, int32_t g, int32_t b)
{
	set_i(h, "TransparentR", r); set_i(h, "TransparentG", g); set_i(h, "TransparentB", b);
}

/* ---- map library, maps, icon data ---- */
DEL(MapLib)
int32_t MapLib_NewMap(int32_t h, const u16 *name)
{
	lock(); use(h); int32_t r = 0;
	if (find(h)) { r = create(); set_s(r, "Name", name); append(lst(h, 0), r); }
	unlock(); return r;
}
void MapLib_RemoveMap(int32_t h, int32_t m) { drop(h, 0, m); }
int32_t MapLib_GetMapByIndex(int32_t h, int32_t i) { return item(h, 0, i); }
int32_t MapLib_GetMapByName(int32_t h, const u16 *name) { return byname(h, 0, name); }
int32_t MapLib_GetMapCount(int32_t h) { return count(h, 0); }
void MapLib_RemoveIcon(int32_t h, int32_t icon) { drop(h, 1, icon); }
int32_t MapLib_GetIconByIndex(int32_t h, int32_t i) { return item(h, 1, i); }
int32_t MapLib_GetIconByName(int32_t h, const u16 *name) { return byname(h, 1, name); }
int32_t MapLib_GetIconCount(int32_t h) { return count(h, 1); }

DEL(Map) GS(Map, Name) GH(Map, Size, 1) GH(Map, DatumGridTemplate, 1)
void Map_SetScale(int32_t h, int32_t a, int32_t b, int32_t c, int32_t d, int32_t e, int32_t f) { lock(); use(h); unlock(); }

DEL(IconData) I(IconData, OffsetX) I(IconData, OffsetY) GS(IconData, Name) GS(IconData, Description) GH(IconData, Size, 1)
	H(IconData, Background, 1)

/* ---- errors and strings ---- */
int16_t Error_ErrNum(int32_t h) { lock(); obj *o = find(h); int r = o ? o->err : 0; unlock(); return (int16_t)r; }
int16_t Error_ErrDesc(int32_t h, u16 **msg)
{
	lock();
	obj *o = find(h);
	u16 w[300] = { 0 };
	for (int i = 0; o && o->desc[i] && i < 299; i++) w[i] = (unsigned char)o->desc[i];
	*msg = bstr(w);
	unlock(); return 0;
}
int32_t SysFreeString(u16 *s) { if (s) free((uint32_t *)s - 1); return 0; }

/* ---- refresh: the worker thread of the control waits here ---- */
DEL(Refresh)
void Refresh_Wait(int32_t h)
{
	lock();
	while (find(h) && !get_i(h, "Pending") && !get_i(h, "Closed")) pthread_cond_wait(&cv, &mx);
	unlock();
}
void Refresh_Release(int32_t h) { set_i(h, "Pending", 0); }
int32_t Refresh_IsComplete(int32_t h) { return (int32_t)get_i(h, "Complete"); }
static void signal_refresh(int32_t h, const char *k)
{
	lock(); set_i(peek_h(h, "Refresh"), k, 1); set_i(peek_h(h, "Refresh"), "Complete", 1); pthread_cond_broadcast(&cv); unlock();
}

/* ---- viewer ---- */
int32_t Viewer_New(void)
{
	int32_t h = create(), o;
	double one = 1;
	set_d(h, "Zoom", &one);
	set_h(h, "Layers", o = create()); rel(o);
	set_i(o, "Viewer", h);
	set_h(h, "MapLib", o = create()); rel(o);
	set_h(h, "Refresh", o = create()); rel(o);
	return h;
}
DEL(Viewer) GH(Viewer, Position, 1) I(Viewer, OffsetX) I(Viewer, OffsetY) GI(Viewer, Left) GI(Viewer, Top)
	GH(Viewer, Layers, 0) GH(Viewer, MapLib, 0) D(Viewer, Zoom) D(Viewer, Rotation) GH(Viewer, Background, 1)
	I(Viewer, UpdateInterval)
void Viewer_SetPosition(int32_t h, int32_t v) { set_h(h, "Position", v); }
int32_t Viewer_SetBackground(int32_t h, int32_t v) { set_h(h, "Background", v); return 0; }
int32_t Viewer_GetRefreshObject(int32_t h) { return get_h(h, "Refresh", 0); }
int32_t Viewer_SetControlName(int32_t h, const u16 *name) { set_s(h, "ControlName", name); return 0; }
int32_t Viewer_SetSize(int32_t h, int32_t w, int32_t ht) { set_i(h, "Width", w); set_i(h, "Height", ht); return 0; }
int32_t Viewer_Shutdown(void) { return 0; }
void Viewer_OnDraw(int32_t h, int32_t l, int32_t t, int32_t w, int32_t ht, int32_t hdc) { lock(); use(h); unlock(); }
void Viewer_CancelUpdate(int32_t h) { lock(); use(h); unlock(); }
int32_t Viewer_Update(int32_t h, int32_t w, int32_t ht) { Viewer_SetSize(h, w, ht); signal_refresh(h, "Pending"); return 0; }
int32_t Viewer_UpdateAsync(int32_t h, int32_t w, int32_t ht) { return Viewer_Update(h, w, ht); }
void Viewer_Close(int32_t h) { set_s(h, "File", NULL); signal_refresh(h, "Closed"); }
int32_t Viewer_ZoomByBoundingBoxPoint(int32_t h, int32_t a, int32_t b) { lock(); use(h); unlock(); return 0; }
int32_t Viewer_ZoomByBoundingBoxPosition(int32_t h, int32_t a, int32_t b) { lock(); use(h); unlock(); return 0; }
int32_t Viewer_ZoomByBoundingBoxDouble(int32_t h, double *a, double *b, double *c, double *d, int32_t t) { lock(); use(h); unlock(); return 0; }

static void load(int32_t h, const u16 *path)
{
	char p[1024] = "";
	size_t i = 0;
	for (; path && path[i] && i < sizeof p - 1; i++) p[i] = path[i] < 128 ? (char)(path[i] == '\\' ? '/' : path[i]) : '?';
	p[i] = 0;
	FILE *f = fopen(p, "rb");
	lock(); use(h);
	if (f) { fclose(f); set_s(h, "File", path); }
	else { char m[300]; snprintf(m, sizeof m, "Unable to open map file %.250s", p); seterr(h, 2, m); }
	unlock();
}
void Viewer_Open(int32_t h, const u16 *path, const u16 *key) { load(h, path); }
void Viewer_Merge(int32_t h, const u16 *path, const u16 *key) { load(h, path); }

/* a new draw object goes on the viewer's list and the active layer (or the named one) */
static int32_t newdraw(int32_t h, int type, int32_t layer)
{
	lock(); use(h); int32_t r = 0;
	if (find(h)) {
		r = create();
		set_i(r, "Type", type);
		set_h(r, "Layer", layer ? layer : peek_h(h, "ActiveLayer"));
		append(lst(h, 0), r);
	}
	unlock(); return r;
}
int32_t Viewer_NewIcon(int32_t h, const u16 *name) { int32_t r = newdraw(h, ICON, 0); set_s(r, "Name", name); return r; }
int32_t Viewer_NewLine(int32_t h) { return newdraw(h, LINE, 0); }
int32_t Viewer_NewEllipse(int32_t h) { return newdraw(h, ELLIPSE, 0); }
int32_t Viewer_NewRectangle(int32_t h) { return newdraw(h, RECTANGLE, 0); }
int32_t Viewer_NewLabel(int32_t h) { return newdraw(h, LABEL, 0); }
int32_t Viewer_NewMapShape(int32_t h, int32_t shape) { int32_t r = newdraw(h, MAP_SHAPE, 0); set_i(r, "Shape", shape); return r; }
int32_t Viewer_NewMapShapeFile(int32_t h, int32_t file, const u16 *layerName)
{
	int32_t layer = layerName ? byname(peek_h(h, "Layers"), 0, layerName) : 0;
	int32_t r = newdraw(h, MAP_SHAPE_FILE, layer);
	rel(layer);
	set_i(r, "ShapeFile", file);
	return r;
}
void Viewer_DeleteObject(int32_t h, int32_t o, int32_t type) { drop(h, 0, o); }

static int32_t found(int32_t o, int32_t *type) { *type = (int32_t)get_i(o, "Type"); return ref(o); }
int32_t Viewer_GetByIndex(int32_t h, int32_t i, int32_t *type)
{
	lock(); int32_t r = item(h, 0, i); *type = (int32_t)get_i(r, "Type"); unlock(); return r;
}
int32_t Viewer_GetByID(int32_t h, int32_t id, int32_t *type)
{
	lock(); use(h); list *l = lst(h, 0); int32_t r = 0;
	for (int i = 0; l && i < l->n && !r; i++) if (get_i(l->h[i], "ID") == id) r = found(l->h[i], type);
	unlock(); return r;
}
/* the next object after the search start whose position is the given one */
int32_t Viewer_GetByPosition(int32_t h, int32_t pos, int32_t start, int32_t inType, int32_t *type)
{
	lock(); use(h); list *l = lst(h, 0); int32_t r = 0;
	for (int i = indexof(l, start) + 1; l && i < l->n && !r; i++) if (peek_h(l->h[i], "Position") == pos) r = found(l->h[i], type);
	unlock(); return r;
}
/* the topmost object whose box (offset, width, height) holds the point */
int32_t Viewer_GetByPoint(int32_t h, int32_t pt, int32_t *type)
{
	lock(); use(h); list *l = lst(h, 0); int32_t r = 0;
	int64_t x = get_i(pt, "X"), y = get_i(pt, "Y");
	for (int i = l ? l->n - 1 : -1; i >= 0 && !r; i--) {
		int32_t o = l->h[i];
		int64_t ox = get_i(o, "OffsetX"), oy = get_i(o, "OffsetY");
		if (x >= ox && y >= oy && x < ox + get_i(o, "Width") && y < oy + get_i(o, "Height")) r = found(o, type);
	}
	unlock(); return r;
}
int32_t Viewer_GetIndex(int32_t h, int32_t o, int32_t type) { return index_in(h, o); }
void Viewer_SetIndex(int32_t h, int32_t o, int32_t type, int32_t i) { move_in(h, o, i); }

int32_t Viewer_ActiveLayer(int32_t h, const u16 *name) { return active(h, "Layers", "ActiveLayer", name); }
int32_t Viewer_ActiveMapData(int32_t h, const u16 *name) { return active(h, "MapLib", "ActiveMapData", name); }

/* points and positions: a position keeps the point it was made from */
static int32_t copyxy(int32_t h, int32_t from)
{
	lock(); use(h); int32_t r = 0;
	if (find(h) && find(from)) { r = create(); set_i(r, "X", get_i(from, "X")); set_i(r, "Y", get_i(from, "Y")); }
	unlock(); return r;
}
int32_t Viewer_Point2Position(int32_t h, int32_t pt) { return copyxy(h, pt); }
int32_t Viewer_Position2Point(int32_t h, int32_t pos) { return copyxy(h, pos); }
