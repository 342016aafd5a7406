// The settings store of the stand-in: a tree of dotted names (each level a node; a handle is a
// node), each setting with a type, flags, a default, enum elements and an array size, and a
// value per settings collection (SID). Collection 0 always exists; nodes are never freed, so a
// handle stays valid for the life of the process. Saved files hold "name=value" lines.
#include <cerrno>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <fstream>
#include <mutex>
#include <set>
#include <vector>
#include "KernelAPI.h"

#define MAXSID 32

struct SettingDef {
	const char *name;
	int type;
	int size;
	const char *def;	// one value, or comma-separated values; missing elements are 0
	const char *elems;	// "NAME=value,..." for enums and sets
};

#include "settings_table.inc"

namespace {

struct Value {
	std::vector<int> i;
	std::vector<double> d;
	std::string s;
	std::u16string u;
	bool operator==(const Value &o) const { return i == o.i && d == o.d && s == o.s && u == o.u; }
};

struct Node {
	std::string name, fullName;
	Node *parent = nullptr;
	std::vector<Node *> children;
	bool isSetting = false, deleted = false;
	int type = STS_INT, flags = 0, size = 1;
	std::vector<std::pair<std::string, int>> elems;
	Value def;
	Value vals[MAXSID];
	Node *origin = nullptr;
};

std::recursive_mutex mtx;
Node *root;
std::set<Node *> nodes;
bool used[MAXSID] = {true};

bool isArray(int t) { return t >= STS_SET; }
bool isIntLike(int t) { return t == STS_INT || t == STS_BOOL || t == STS_ENUM; }
bool isIntArray(int t) { return t == STS_SET || t == STS_ARRAY_INT || t == STS_ARRAY_BOOL || t == STS_ARRAY_ENUM; }

std::vector<std::string> split(const std::string &s, char sep)
{
	std::vector<std::string> out;
	size_t p = 0, q;
	while ((q = s.find(sep, p)) != std::string::npos)
		out.push_back(s.substr(p, q - p)), p = q + 1;
	out.push_back(s.substr(p));
	return out;
}

Node *child(Node *parent, const std::string &name, bool create)
{
	for (Node *c : parent->children)
		if (!c->deleted && c->name == name)
			return c;
	if (!create)
		return nullptr;
	Node *n = new Node;
	n->name = name;
	n->parent = parent;
	n->fullName = parent == root ? name : parent->fullName + "." + name;
	parent->children.push_back(n);
	nodes.insert(n);
	return n;
}

Node *find(Node *from, const std::string &path, bool create)
{
	Node *n = from;
	for (const std::string &part : split(path, '.'))
		if (part.empty() || !(n = child(n, part, create)))
			return nullptr;
	return n;
}

enum { STSF_READONLY = 1, STSF_NOSAVE = 4 };

bool isElement(Node *n, int v)
{
	for (auto &e : n->elems)
		if (e.second == v)
			return true;
	return false;
}

// Parses the text of a value for the node's type; false when it does not fit.
bool parse(Node *n, const std::string &text, Value &v)
{
	v = Value();
	if (n->type == STS_STRING) { v.s = text; return true; }
	if (n->type == STS_USTRING) { v.u = utf16(text); return true; }
	std::vector<std::string> parts = split(text, ',');
	if (!isArray(n->type) && parts.size() != 1)
		return false;
	for (int k = 0; k < n->size; k++) {
		const char *p = k < (int)parts.size() ? parts[k].c_str() : "0";
		char *end;
		if (n->type == STS_DOUBLE || n->type == STS_ARRAY_DOUBLE)
			v.d.push_back(strtod(p, &end));
		else
			v.i.push_back((int)strtoll(p, &end, 0));
		if (end == p || *end)
			return false;
	}
	for (int x : v.i)
		if ((n->type == STS_ENUM || n->type == STS_ARRAY_ENUM) && !isElement(n, x))
			return false;
	return true;
}

std::string format(Node *n, const Value &v)
{
	if (n->type == STS_STRING) return v.s;
	if (n->type == STS_USTRING) return utf8(v.u.c_str());
	std::string out;
	char buf[32];
	for (size_t k = 0; k < v.i.size() + v.d.size(); k++) {
		if (k < v.d.size()) snprintf(buf, sizeof buf, "%.17g", v.d[k]);
		else snprintf(buf, sizeof buf, "%d", v.i[k]);
		out += (k ? "," : "") + std::string(buf);
	}
	return out;
}

void define(Node *n, int type, int size, int flags)
{
	n->isSetting = true;
	n->deleted = false;
	n->type = type;
	n->size = isArray(type) ? size : 1;
	n->flags = flags;
	n->elems.clear();
	n->origin = nullptr;
}

void resetValues(Node *n)
{
	for (Value &v : n->vals)
		v = n->def;
}

void build()
{
	if (root)
		return;
	root = new Node;
	nodes.insert(root);
	for (const SettingDef &d : settingDefs) {
		Node *n = find(root, d.name, true);
		define(n, d.type, d.size, 0);
		if (d.elems)
			for (const std::string &e : split(d.elems, ','))
				n->elems.push_back({e.substr(0, e.find('=')), atoi(e.c_str() + e.find('=') + 1)});
		parse(n, d.def, n->def);
		resetValues(n);
	}
}

// Looks up a handle under the lock; fails with STSMN_HANDLE_ERR for an unknown or deleted one.
RECERR node(void *h, const char *call, Node *&n, bool setting = true)
{
	build();
	n = (Node *)h;
	if (!nodes.count(n) || n->deleted)
		return fail(STSMN_HANDLE_ERR, call, "unknown setting handle");
	if (setting && !n->isSetting)
		return fail(STSMN_TYPE_ERR, call, "'" + n->fullName + "' holds no value");
	return REC_OK;
}

RECERR sidOk(int sid, const char *call)
{
	if (sid < 0 || sid >= MAXSID || !used[sid])
		return fail(API_PARAMETER_ERR, call, "no settings collection " + std::to_string(sid));
	return REC_OK;
}

// A setting that a call may change to the count values v: not read-only, and each value an
// element where the setting is an enum or an enum array.
RECERR writable(Node *n, const int *v, int count, const char *call)
{
	if (n->flags & STSF_READONLY)
		return fail(STSMN_PARAMETER_ERR, call, "'" + n->fullName + "' is read-only");
	for (int k = 0; (n->type == STS_ENUM || n->type == STS_ARRAY_ENUM) && k < count; k++)
		if (!isElement(n, v[k]))
			return fail(STSMN_PARAMETER_ERR, call, std::to_string(v[k]) + " is no element of '" + n->fullName + "'");
	return REC_OK;
}

RECERR typeErr(Node *n, const char *call)
{
	return fail(STSMN_TYPE_ERR, call, "'" + n->fullName + "' has another type");
}

// Visits n and, when whole, every live node below it.
template <class F> void walk(Node *n, bool whole, F f)
{
	if (n->deleted)
		return;
	f(n);
	if (whole)
		for (Node *c : n->children)
			walk(c, true, f);
}

} // namespace

#define LOCK std::lock_guard<std::recursive_mutex> lock(mtx)
#define CHECK(x) do { RECERR rc_ = (x); if (rc_ != REC_OK) return rc_; } while (0)

void settingsQuit()
{
	LOCK;
	build();
	for (int s = 1; s < MAXSID; s++)
		used[s] = false;
	for (Node *n : nodes)
		resetValues(n);
}

// Reads an int value of a setting for the other areas of the stand-in.
int settingInt(int sid, const char *name)
{
	LOCK;
	build();
	Node *n = find(root, name, false);
	if (!n || sid < 0 || sid >= MAXSID || n->vals[sid].i.empty())
		return 0;
	return n->vals[sid].i[0];
}

// Whether sid names a settings collection in use.
bool sidValid(int sid)
{
	LOCK;
	return sid >= 0 && sid < MAXSID && used[sid];
}

// Reads (set false) or writes (set true) the count ints of a setting's value (ints, bools,
// enums, sets and int arrays) in collection sid, for the other areas of the stand-in; a failure
// is recorded under call.
RECERR settingInts(int sid, const char *name, int *v, int count, bool set, const char *call)
{
	LOCK;
	build();
	CHECK(sidOk(sid, call));
	Node *n = find(root, name, false);
	if (!n || !n->isSetting || (int)n->vals[sid].i.size() != count)
		return fail(STSMN_TYPE_ERR, call, std::string("no setting '") + name + "' of " + std::to_string(count) + " ints");
	int *val = n->vals[sid].i.data();
	memcpy(set ? val : v, set ? v : val, count * sizeof(int));
	return REC_OK;
}

// Reads and writes an int array, a string or a Unicode string setting for the other areas of
// the stand-in; false when the collection or the name is unknown or the type differs.
static Node *settingNode(int sid, const char *name, int type)
{
	build();
	Node *n = find(root, name, false);
	bool ok = n && n->isSetting && (type == STS_SET ? isIntArray(n->type) : n->type == type);
	return ok && sid >= 0 && sid < MAXSID && used[sid] ? n : nullptr;
}

bool settingIntArray(int sid, const char *name, std::vector<int> &v)
{
	LOCK;
	Node *n = settingNode(sid, name, STS_SET);
	if (n)
		v = n->vals[sid].i;
	return n;
}

bool settingSetIntArray(int sid, const char *name, const std::vector<int> &v)
{
	LOCK;
	Node *n = settingNode(sid, name, STS_SET);
	if (!n || (int)v.size() != n->size)
		return false;
	n->vals[sid].i = v;
	return true;
}

bool settingString(int sid, const char *name, std::string &v)
{
	LOCK;
	Node *n = settingNode(sid, name, STS_STRING);
	if (n)
		v = n->vals[sid].s;
	return n;
}

bool settingSetString(int sid, const char *name, const std::string &v)
{
	LOCK;
	Node *n = settingNode(sid, name, STS_STRING);
	if (n)
		n->vals[sid].s = v;
	return n;
}

bool settingUString(int sid, const char *name, std::u16string &v)
{
	LOCK;
	Node *n = settingNode(sid, name, STS_USTRING);
	if (n)
		v = n->vals[sid].u;
	return n;
}

KAPI int kRecCreateSettingsCollection(int sid)
{
	LOCK;
	build();
	if (sidOk(sid, "kRecCreateSettingsCollection") != REC_OK)
		return -1;
	for (int s = 1; s < MAXSID; s++)
		if (!used[s]) {
			used[s] = true;
			diagReset(s);
			scannerReset(s);
			for (Node *n : nodes)
				n->vals[s] = n->vals[sid];
			return s;
		}
	fail(API_ERROR_ERR, "kRecCreateSettingsCollection", "all settings collections are in use");
	return -1;
}

KAPI RECERR kRecDeleteSettingsCollection(int sid)
{
	LOCK;
	CHECK(sidOk(sid, "kRecDeleteSettingsCollection"));
	if (sid == 0)
		return fail(API_PARAMETER_ERR, "kRecDeleteSettingsCollection", "collection 0 cannot be deleted");
	used[sid] = false;
	diagReset(sid);
	return REC_OK;
}

KAPI RECERR kRecSetDefaults(int sid)
{
	LOCK;
	build();
	CHECK(sidOk(sid, "kRecSetDefaults"));
	for (Node *n : nodes)
		n->vals[sid] = n->def;
	return REC_OK;
}

KAPI RECERR kRecSettingGetHandle(void *from, const char *name, void **handle, BOOL *has)
{
	LOCK;
	build();
	Node *r = root;
	if (from)
		CHECK(node(from, "kRecSettingGetHandle", r, false));
	Node *n = name ? find(r, name, false) : nullptr;
	*handle = n;
	if (has)
		*has = n != nullptr;
	return REC_OK;
}

KAPI RECERR kRecSettingGetName(void *h, const char **name)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingGetName", n, false));
	*name = n->fullName.c_str();
	return REC_OK;
}

KAPI RECERR kRecSettingGetType(void *h, int *type)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingGetType", n));
	*type = n->type;
	return REC_OK;
}

KAPI RECERR kRecSettingHasSetting(void *h, BOOL *has)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingHasSetting", n, false));
	*has = n->isSetting;
	return REC_OK;
}

KAPI RECERR kRecSettingIsFlagSet(void *h, int which, BOOL *set)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingIsFlagSet", n));
	*set = (n->flags & which) != 0;
	return REC_OK;
}

KAPI RECERR kRecSettingGetNextChild(void *parent, void *prev, void **next)
{
	LOCK;
	build();
	Node *p = root;
	if (parent)
		CHECK(node(parent, "kRecSettingGetNextChild", p, false));
	*next = nullptr;
	bool after = prev == nullptr;
	for (Node *c : p->children) {
		if (c->deleted)
			continue;
		if (after) {
			*next = c;
			return REC_OK;
		}
		after = c == prev;
	}
	if (!after)
		return fail(STSMN_PARAMETER_ERR, "kRecSettingGetNextChild", "the previous child is not a child of the parent");
	return REC_OK;
}

KAPI RECERR kRecSettingGetNumberOfEnumElements(void *h, int *count)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingGetNumberOfEnumElements", n));
	*count = (int)n->elems.size();
	return REC_OK;
}

KAPI RECERR kRecSettingGetEnumElement(void *h, int index, const char **name, int *val)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingGetEnumElement", n));
	if (index < 0 || index >= (int)n->elems.size())
		return fail(STSMN_INDEX_ERR, "kRecSettingGetEnumElement", "no enum element " + std::to_string(index) + " in '" + n->fullName + "'");
	if (name)
		*name = n->elems[index].first.c_str();
	if (val)
		*val = n->elems[index].second;
	return REC_OK;
}

KAPI RECERR kRecSettingGetSymbolic(int sid, void *h, char *buf, uint32_t *size)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingGetSymbolic", n));
	CHECK(sidOk(sid, "kRecSettingGetSymbolic"));
	if (n->type != STS_ENUM)
		return typeErr(n, "kRecSettingGetSymbolic");
	for (auto &e : n->elems)
		if (e.second == n->vals[sid].i[0]) {
			if (e.first.size() + 1 > *size) {
				*size = (uint32_t)e.first.size() + 1;
				return fail(STSMN_PARAMETER_ERR, "kRecSettingGetSymbolic", "the buffer is too small");
			}
			strcpy(buf, e.first.c_str());
			return REC_OK;
		}
	return fail(STSMN_PARAMETER_ERR, "kRecSettingGetSymbolic", "the value of '" + n->fullName + "' names no element");
}

// Get and set of single values. Bool and enum settings hold ints; an enum value must name one
// of its elements; a read-only setting refuses every set.
KAPI RECERR kRecSettingSetInt(int sid, void *h, int v)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingSetInt", n));
	CHECK(sidOk(sid, "kRecSettingSetInt"));
	if (!isIntLike(n->type))
		return typeErr(n, "kRecSettingSetInt");
	CHECK(writable(n, &v, 1, "kRecSettingSetInt"));
	n->vals[sid].i[0] = v;
	return REC_OK;
}

KAPI RECERR kRecSettingGetInt(int sid, void *h, int *v)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingGetInt", n));
	CHECK(sidOk(sid, "kRecSettingGetInt"));
	if (!isIntLike(n->type))
		return typeErr(n, "kRecSettingGetInt");
	*v = n->vals[sid].i[0];
	return REC_OK;
}

KAPI RECERR kRecSettingGetIntDefault(void *h, int *v)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingGetIntDefault", n));
	if (!isIntLike(n->type))
		return typeErr(n, "kRecSettingGetIntDefault");
	*v = n->def.i[0];
	return REC_OK;
}

KAPI RECERR kRecSettingSetDouble(int sid, void *h, double v)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingSetDouble", n));
	CHECK(sidOk(sid, "kRecSettingSetDouble"));
	if (n->type != STS_DOUBLE)
		return typeErr(n, "kRecSettingSetDouble");
	CHECK(writable(n, nullptr, 0, "kRecSettingSetDouble"));
	n->vals[sid].d[0] = v;
	return REC_OK;
}

KAPI RECERR kRecSettingGetDouble(int sid, void *h, double *v)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingGetDouble", n));
	CHECK(sidOk(sid, "kRecSettingGetDouble"));
	if (n->type != STS_DOUBLE)
		return typeErr(n, "kRecSettingGetDouble");
	*v = n->vals[sid].d[0];
	return REC_OK;
}

KAPI RECERR kRecSettingGetDoubleDefault(void *h, double *v)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingGetDoubleDefault", n));
	if (n->type != STS_DOUBLE)
		return typeErr(n, "kRecSettingGetDoubleDefault");
	*v = n->def.d[0];
	return REC_OK;
}

KAPI RECERR kRecSettingSetString(int sid, void *h, const char *v)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingSetString", n));
	CHECK(sidOk(sid, "kRecSettingSetString"));
	if (n->type != STS_STRING)
		return typeErr(n, "kRecSettingSetString");
	CHECK(writable(n, nullptr, 0, "kRecSettingSetString"));
	n->vals[sid].s = v ? v : "";
	return REC_OK;
}

KAPI RECERR kRecSettingGetString(int sid, void *h, const char **v)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingGetString", n));
	CHECK(sidOk(sid, "kRecSettingGetString"));
	if (n->type != STS_STRING)
		return typeErr(n, "kRecSettingGetString");
	static thread_local std::string copy;	// the caller reads it after the lock is gone
	copy = n->vals[sid].s;
	*v = copy.c_str();
	return REC_OK;
}

KAPI RECERR kRecSettingGetStringDefault(void *h, const char **v)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingGetStringDefault", n));
	if (n->type != STS_STRING)
		return typeErr(n, "kRecSettingGetStringDefault");
	*v = n->def.s.c_str();
	return REC_OK;
}

KAPI RECERR kRecSettingSetUString(int sid, void *h, const char16_t *v)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingSetUString", n));
	CHECK(sidOk(sid, "kRecSettingSetUString"));
	if (n->type != STS_USTRING)
		return typeErr(n, "kRecSettingSetUString");
	CHECK(writable(n, nullptr, 0, "kRecSettingSetUString"));
	n->vals[sid].u = v ? v : u"";
	return REC_OK;
}

KAPI RECERR kRecSettingGetUString(int sid, void *h, const char16_t **v)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingGetUString", n));
	CHECK(sidOk(sid, "kRecSettingGetUString"));
	if (n->type != STS_USTRING)
		return typeErr(n, "kRecSettingGetUString");
	static thread_local std::u16string copy;
	copy = n->vals[sid].u;
	*v = copy.c_str();
	return REC_OK;
}

KAPI RECERR kRecSettingGetUStringDefault(void *h, const char16_t **v)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingGetUStringDefault", n));
	if (n->type != STS_USTRING)
		return typeErr(n, "kRecSettingGetUStringDefault");
	*v = n->def.u.c_str();
	return REC_OK;
}

// Arrays: int arrays (sets, bool, int and enum arrays) and double arrays. Whole arrays come back
// as pointers into the store, which the wrapper copies and does not free.
KAPI RECERR kRecSettingGetSizeOfArray(void *h, int *size)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingGetSizeOfArray", n));
	if (!isArray(n->type))
		return typeErr(n, "kRecSettingGetSizeOfArray");
	*size = n->size;
	return REC_OK;
}

// The array setting h, checked for collection *sid (null: the defaults) and element *index (null:
// the whole array).
static RECERR arrayNode(const int *sid, void *h, bool dbl, const int *index, const char *call, Node *&n)
{
	CHECK(node(h, call, n));
	if (sid)
		CHECK(sidOk(*sid, call));
	if (dbl ? n->type != STS_ARRAY_DOUBLE : !isIntArray(n->type))
		return typeErr(n, call);
	if (index && (*index < 0 || *index >= n->size))
		return fail(STSMN_INDEX_ERR, call, "index " + std::to_string(*index) + " is outside '" + n->fullName + "'");
	return REC_OK;
}

KAPI RECERR kRecSettingSetIntArray(int sid, void *h, const int *v)
{
	LOCK;
	Node *n;
	CHECK(arrayNode(&sid, h, false, nullptr, "kRecSettingSetIntArray", n));
	CHECK(writable(n, v, n->size, "kRecSettingSetIntArray"));
	n->vals[sid].i.assign(v, v + n->size);
	return REC_OK;
}

KAPI RECERR kRecSettingGetIntArray(int sid, void *h, const int **v)
{
	LOCK;
	Node *n;
	CHECK(arrayNode(&sid, h, false, nullptr, "kRecSettingGetIntArray", n));
	static thread_local std::vector<int> copy;
	copy = n->vals[sid].i;
	*v = copy.data();
	return REC_OK;
}

KAPI RECERR kRecSettingGetIntArrayDefault(void *h, const int **v)
{
	LOCK;
	Node *n;
	CHECK(arrayNode(nullptr, h, false, nullptr, "kRecSettingGetIntArrayDefault", n));
	*v = n->def.i.data();
	return REC_OK;
}

KAPI RECERR kRecSettingSetIntArrayAt(int sid, void *h, int index, int v)
{
	LOCK;
	Node *n;
	CHECK(arrayNode(&sid, h, false, &index, "kRecSettingSetIntArrayAt", n));
	CHECK(writable(n, &v, 1, "kRecSettingSetIntArrayAt"));
	n->vals[sid].i[index] = v;
	return REC_OK;
}

KAPI RECERR kRecSettingGetIntArrayAt(int sid, void *h, int index, int *v)
{
	LOCK;
	Node *n;
	CHECK(arrayNode(&sid, h, false, &index, "kRecSettingGetIntArrayAt", n));
	*v = n->vals[sid].i[index];
	return REC_OK;
}

KAPI RECERR kRecSettingGetIntArrayDefaultAt(void *h, int index, int *v)
{
	LOCK;
	Node *n;
	CHECK(arrayNode(nullptr, h, false, &index, "kRecSettingGetIntArrayDefaultAt", n));
	*v = n->def.i[index];
	return REC_OK;
}

KAPI RECERR kRecSettingSetDoubleArray(int sid, void *h, const double *v)
{
	LOCK;
	Node *n;
	CHECK(arrayNode(&sid, h, true, nullptr, "kRecSettingSetDoubleArray", n));
	CHECK(writable(n, nullptr, 0, "kRecSettingSetDoubleArray"));
	n->vals[sid].d.assign(v, v + n->size);
	return REC_OK;
}

KAPI RECERR kRecSettingGetDoubleArray(int sid, void *h, const double **v)
{
	LOCK;
	Node *n;
	CHECK(arrayNode(&sid, h, true, nullptr, "kRecSettingGetDoubleArray", n));
	static thread_local std::vector<double> copy;
	copy = n->vals[sid].d;
	*v = copy.data();
	return REC_OK;
}

KAPI RECERR kRecSettingGetDoubleArrayDefault(void *h, const double **v)
{
	LOCK;
	Node *n;
	CHECK(arrayNode(nullptr, h, true, nullptr, "kRecSettingGetDoubleArrayDefault", n));
	*v = n->def.d.data();
	return REC_OK;
}

KAPI RECERR kRecSettingSetDoubleArrayAt(int sid, void *h, int index, double v)
{
	LOCK;
	Node *n;
	CHECK(arrayNode(&sid, h, true, &index, "kRecSettingSetDoubleArrayAt", n));
	CHECK(writable(n, nullptr, 0, "kRecSettingSetDoubleArrayAt"));
	n->vals[sid].d[index] = v;
	return REC_OK;
}

KAPI RECERR kRecSettingGetDoubleArrayAt(int sid, void *h, int index, double *v)
{
	LOCK;
	Node *n;
	CHECK(arrayNode(&sid, h, true, &index, "kRecSettingGetDoubleArrayAt", n));
	*v = n->vals[sid].d[index];
	return REC_OK;
}

KAPI RECERR kRecSettingGetDoubleArrayDefaultAt(void *h, int index, double *v)
{
	LOCK;
	Node *n;
	CHECK(arrayNode(nullptr, h, true, &index, "kRecSettingGetDoubleArrayDefaultAt", n));
	*v = n->def.d[index];
	return REC_OK;
}

KAPI RECERR kRecSettingSetArrayToDefaultAt(int sid, void *h, int index)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingSetArrayToDefaultAt", n));
	CHECK(arrayNode(&sid, h, n->type == STS_ARRAY_DOUBLE, &index, "kRecSettingSetArrayToDefaultAt", n));
	if (n->type == STS_ARRAY_DOUBLE)
		n->vals[sid].d[index] = n->def.d[index];
	else
		n->vals[sid].i[index] = n->def.i[index];
	return REC_OK;
}

// Defaults, copies, clones and deletion; a null handle with the whole subtree means the whole tree.
static RECERR subtree(void *h, bool whole, const char *call, Node *&n)
{
	build();
	if (!h && whole) {
		n = root;
		return REC_OK;
	}
	return node(h, call, n, !whole);
}

KAPI RECERR kRecSettingSetToDefault(int sid, void *h, BOOL whole)
{
	LOCK;
	Node *n;
	CHECK(subtree(h, whole, "kRecSettingSetToDefault", n));
	CHECK(sidOk(sid, "kRecSettingSetToDefault"));
	walk(n, whole, [&](Node *m) { m->vals[sid] = m->def; });
	return REC_OK;
}

KAPI RECERR kRecSettingCopyValues(void *h, int src, int dst, BOOL whole)
{
	LOCK;
	Node *n;
	CHECK(subtree(h, whole, "kRecSettingCopyValues", n));
	CHECK(sidOk(src, "kRecSettingCopyValues"));
	CHECK(sidOk(dst, "kRecSettingCopyValues"));
	walk(n, whole, [&](Node *m) { m->vals[dst] = m->vals[src]; });
	return REC_OK;
}

KAPI RECERR kRecSettingClone(void *h, const char *newName)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingClone", n));
	Node *c = newName ? find(root, newName, false) : nullptr;
	if (!newName || (c && c->isSetting))
		return fail(STSMN_PARAMETER_ERR, "kRecSettingClone", std::string("the name '") + (newName ? newName : "") + "' is taken or empty");
	c = find(root, newName, true);
	if (!c)
		return fail(STSMN_PARAMETER_ERR, "kRecSettingClone", std::string("'") + newName + "' is no setting name");
	define(c, n->type, n->size, n->flags);
	c->elems = n->elems;
	c->def = n->def;
	for (int s = 0; s < MAXSID; s++)
		c->vals[s] = n->vals[s];
	c->origin = n;
	return REC_OK;
}

KAPI RECERR kRecSettingGetCloneOrigin(void *h, void **origin)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingGetCloneOrigin", n));
	if (!n->origin)
		return fail(STSMN_PARAMETER_ERR, "kRecSettingGetCloneOrigin", "'" + n->fullName + "' is not a clone");
	*origin = n->origin;
	return REC_OK;
}

KAPI RECERR kRecSettingDelete(void *h)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingDelete", n, false));
	for (Node *c : n->children)
		if (!c->deleted)
			return fail(STSMN_PARAMETER_ERR, "kRecSettingDelete", "'" + n->fullName + "' has children");
	n->deleted = true;
	return REC_OK;
}

KAPI RECERR kRecSettingDeleteSubtree(void *h)
{
	LOCK;
	Node *n;
	CHECK(node(h, "kRecSettingDeleteSubtree", n, false));
	walk(n, true, [](Node *m) { m->deleted = true; });
	return REC_OK;
}

// Creation: the name is taken under the root (the top of the tree when null); the new setting
// starts at its default in every collection.
static RECERR create(void **out, void *from, const char *name, int type, int size, int flags, const char *call, Node *&n)
{
	build();
	*out = nullptr;
	Node *r = root;
	if (from)
		CHECK(node(from, call, r, false));
	Node *old = name ? find(r, name, false) : nullptr;
	if (!name || (old && old->isSetting) || !(n = find(r, name, true)))
		return fail(STSMN_PARAMETER_ERR, call, std::string("the name '") + (name ? name : "") + "' is taken or empty");
	if (isArray(type) && size <= 0)
		return fail(STSMN_PARAMETER_ERR, call, "an array needs a size");
	define(n, type, size, flags);
	*out = n;
	return REC_OK;
}

static void elements(Node *n, const SEnumTypeElement *e)
{
	for (; e && e->id; e++)
		n->elems.push_back({e->id, e->val});
}

KAPI RECERR kRecSettingCreateInt(void **out, int type, void *from, const char *name, int flags, int def, const SEnumTypeElement *elems)
{
	LOCK;
	Node *n;
	if (!isIntLike(type))
		return fail(STSMN_TYPE_ERR, "kRecSettingCreateInt", "the type is no int type");
	CHECK(create(out, from, name, type, 1, flags, "kRecSettingCreateInt", n));
	elements(n, elems);
	n->def.i = {def};
	resetValues(n);
	return REC_OK;
}

KAPI RECERR kRecSettingCreateIntArray(void **out, int type, void *from, const char *name, int size, int flags, const int *defs, const SEnumTypeElement *elems)
{
	LOCK;
	Node *n;
	if (!isIntArray(type))
		return fail(STSMN_TYPE_ERR, "kRecSettingCreateIntArray", "the type is no int array type");
	CHECK(create(out, from, name, type, size, flags, "kRecSettingCreateIntArray", n));
	elements(n, elems);
	n->def.i.assign(defs, defs + size);
	resetValues(n);
	return REC_OK;
}

KAPI RECERR kRecSettingCreateDouble(void **out, void *from, const char *name, int flags, double def)
{
	LOCK;
	Node *n;
	CHECK(create(out, from, name, STS_DOUBLE, 1, flags, "kRecSettingCreateDouble", n));
	n->def.d = {def};
	resetValues(n);
	return REC_OK;
}

KAPI RECERR kRecSettingCreateDoubleArray(void **out, void *from, const char *name, int size, int flags, const double *defs)
{
	LOCK;
	Node *n;
	CHECK(create(out, from, name, STS_ARRAY_DOUBLE, size, flags, "kRecSettingCreateDoubleArray", n));
	n->def.d.assign(defs, defs + size);
	resetValues(n);
	return REC_OK;
}

KAPI RECERR kRecSettingCreateString(void **out, void *from, const char *name, int flags, const char *def)
{
	LOCK;
	Node *n;
	CHECK(create(out, from, name, STS_STRING, 1, flags, "kRecSettingCreateString", n));
	n->def.s = def ? def : "";
	resetValues(n);
	return REC_OK;
}

KAPI RECERR kRecSettingCreateUString(void **out, void *from, const char *name, int flags, const char16_t *def)
{
	LOCK;
	Node *n;
	CHECK(create(out, from, name, STS_USTRING, 1, flags, "kRecSettingCreateUString", n));
	n->def.u = def ? def : u"";
	resetValues(n);
	return REC_OK;
}

// Save and load: one "name=value" line a setting; arrays are comma-separated, Unicode strings
// UTF-8, and a backslash or a line break in a string is written as \\ or \n.
static std::string escape(const std::string &s)
{
	std::string out;
	for (char c : s)
		out += c == '\\' ? "\\\\" : c == '\n' ? "\\n" : std::string(1, c);
	return out;
}

static std::string unescape(const std::string &s)
{
	std::string out;
	for (size_t k = 0; k < s.size(); k++)
		out += s[k] == '\\' && k + 1 < s.size() ? (s[++k] == 'n' ? '\n' : s[k]) : s[k];
	return out;
}

KAPI RECERR kRecSettingSaveW(int sid, void *h, const char16_t *file, BOOL all, BOOL append)
{
	LOCK;
	Node *n;
	CHECK(subtree(h, true, "kRecSettingSaveW", n));
	CHECK(sidOk(sid, "kRecSettingSaveW"));
	FILE *f = fopen(utf8(file).c_str(), append ? "a" : "w");
	if (!f)
		return fail(STSMN_FILE_ERR, "kRecSettingSaveW", "cannot write '" + utf8(file) + "'", errno);
	walk(n, true, [&](Node *m) {
		if (m->isSetting && !(m->flags & STSF_NOSAVE) && (all || !(m->vals[sid] == m->def)))
			fprintf(f, "%s=%s\n", m->fullName.c_str(), escape(format(m, m->vals[sid])).c_str());
	});
	return fclose(f) == 0 ? REC_OK : fail(STSMN_FILE_ERR, "kRecSettingSaveW", "cannot write '" + utf8(file) + "'", errno);
}

// Lines of names the tree does not hold are skipped; a value that does not fit its setting
// fails the load.
KAPI RECERR kRecSettingLoad(int sid, const char16_t *file)
{
	LOCK;
	build();
	CHECK(sidOk(sid, "kRecSettingLoad"));
	std::ifstream f(utf8(file));
	if (!f)
		return fail(STSMN_FILE_ERR, "kRecSettingLoad", "cannot read '" + utf8(file) + "'", errno);
	RECERR rc = REC_OK;
	std::string line;
	while (rc == REC_OK && std::getline(f, line)) {
		while (!line.empty() && line.back() == '\r')
			line.pop_back();
		size_t eq = line.find('=');
		if (line.empty())
			continue;
		if (eq == std::string::npos) {
			rc = fail(STSMN_FILE_ERR, "kRecSettingLoad", "'" + line + "' is no name=value line");
			break;
		}
		Node *m = find(root, line.substr(0, eq), false);
		Value v;
		if (!m || !m->isSetting)
			continue;
		if (!parse(m, unescape(line.substr(eq + 1)), v))
			rc = fail(STSMN_FILE_ERR, "kRecSettingLoad", "'" + line + "' does not fit the setting");
		else
			m->vals[sid] = v;
	}
	return rc;
}
