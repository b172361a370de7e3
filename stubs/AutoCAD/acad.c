/* Stand-in for acad.exe's exports that RegClass's LispExtensions calls (acedInvoke, acedPutSym,
   acedGetSym). Each call is handed to a handler that the managed AutoCAD stand-in registers when the
   host starts. Built into libacad.exe.so, the name under which Mono finds DllImport("acad.exe"). */
#define RTERROR -5001

typedef int (*invoke_handler)(void *args, void **result);
typedef int (*put_sym_handler)(const unsigned short *name, void *value);
typedef int (*get_sym_handler)(const unsigned short *name, void **result);

static invoke_handler on_invoke;
static put_sym_handler on_put_sym;
static get_sym_handler on_get_sym;

void acadSetHandlers(invoke_handler invoke, put_sym_handler put_sym, get_sym_handler get_sym)
{
    on_invoke = invoke;
    on_put_sym = put_sym;
    on_get_sym = get_sym;
}

int acedInvoke(void *args, void **result)
{
    return on_invoke ? on_invoke(args, result) : RTERROR;
}

int acedPutSym(const unsigned short *name, void *value)
{
    return on_put_sym ? on_put_sym(name, value) : RTERROR;
}

int acedGetSym(const unsigned short *name, void **result)
{
    return on_get_sym ? on_get_sym(name, result) : RTERROR;
}
