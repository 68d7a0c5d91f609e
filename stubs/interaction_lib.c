/*
 * Stand-in for the native interaction library that src/InteractionLibCImports.cs calls.
 * The real library and its eye tracker can't be had here; this one keeps the display areas,
 * interactors, weight distributions and subscriptions it is given, with the result codes of
 * Result in src/Structs.cs. Built by the README command into libinteraction_lib.so.
 */
#include <stdarg.h>
#include <stdbool.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

enum {
  ErrorStreamTypeNotAvailable = -999, ErrorNotInTransaction, ErrorUnknownInteractorId,
  ErrorUnknownWeightDistributionId, ErrorCustomWeightDistributionInUse, ErrorInvalidParamValue,
  AllocationFailed = -992, Ok = 0, WarningNotInTransaction, WarningAlreadyInTransaction,
  WarningUnknownInteractorId, WarningUnknownWeightDistributionId,
  WarningInsufficientInformationForCoordinateTransform, WarningNoAdapterSet,
  WarningNoDeviceAvailable, WarningTimeout
};
enum { LogError, LogWarn, LogInfo, LogDebug, LogTrace };
enum { FieldInteractive = 1, FieldAnalytical = 2 };
/* Subscription slots: the StreamType values, then gaze focus and capabilities changed. */
enum { StreamCount = 5, SlotFocus = StreamCount, SlotCapabilities, SlotCount };
enum { CapabilityUnknown };

typedef struct { float x, y, w, h; } Rectangle;
typedef struct {
  void (*callback)(int level, const char *text, void *context);
  int level;
  void *context;
} Logger;
typedef struct {
  char *id;
  float user_w, user_h, virtual_w, virtual_h, virtual_x, virtual_y;
} DisplayArea;
typedef struct {
  uint64_t id, types, order, distribution;
  Rectangle bounds;
  float z;
  bool bound;
} Interactor;
typedef struct {
  uint64_t id;
  bool is_weight_distribution, is_stencil_map;
  int columns, rows;
  unsigned char *bitmap;
} Distribution;
typedef struct { Interactor *items; int count, capacity; } InteractorList;

typedef struct {
  Logger logger;
  bool has_logger;
  void *adapter;
  DisplayArea *areas;
  int area_count, current_area;
  float offset_x, offset_y, density_x, density_y;
  InteractorList committed, pending;
  bool in_transaction;
  uint64_t next_order;
  Distribution *distributions;
  int distribution_count;
  void (*callbacks[SlotCount])(void);
  void *contexts[SlotCount];
} Lib;

static void log_message(Lib *lib, int level, const char *format, ...) {
  char text[256];
  va_list args;
  if (!lib->has_logger || !lib->logger.callback || level > lib->logger.level)
    return;
  va_start(args, format);
  vsnprintf(text, sizeof text, format, args);
  va_end(args);
  lib->logger.callback(level, text, lib->logger.context);
}

static void sleep_ms(uint64_t ms) {
  struct timespec t = { (time_t)(ms / 1000), (long)(ms % 1000) * 1000000L };
  nanosleep(&t, NULL);
}

int il_create(Lib **out, int field_of_use, const Logger *logger, void *adapter) {
  Lib *lib;
  *out = NULL;
  if (field_of_use != FieldInteractive && field_of_use != FieldAnalytical)
    return ErrorInvalidParamValue;
  if (!(lib = calloc(1, sizeof *lib)))
    return AllocationFailed;
  if (logger) {
    lib->logger = *logger;
    lib->has_logger = true;
  }
  lib->adapter = adapter;
  lib->current_area = -1;
  log_message(lib, LogInfo, "interaction lib created, field of use %s",
              field_of_use == FieldInteractive ? "Interactive" : "Analytical");
  *out = lib;
  return Ok;
}

void il_destroy(Lib *lib) {
  int i;
  if (!lib)
    return;
  for (i = 0; i < lib->area_count; i++)
    free(lib->areas[i].id);
  for (i = 0; i < lib->distribution_count; i++)
    free(lib->distributions[i].bitmap);
  free(lib->areas);
  free(lib->distributions);
  free(lib->committed.items);
  free(lib->pending.items);
  free(lib);
}

int il_set_adapter(Lib *lib, void *adapter) {
  lib->adapter = adapter;
  return Ok;
}

/* Coordinate transform */

int il_add_or_update_display_area(Lib *lib, float user_w, float user_h, float virtual_w,
                                  float virtual_h, float virtual_x, float virtual_y,
                                  const char *id) {
  DisplayArea *area = NULL, *grown;
  int i;
  if (!id)
    id = "";
  if (user_w <= 0 || user_h <= 0 || virtual_w < 0 || virtual_h < 0)
    return ErrorInvalidParamValue;
  if (!*id && lib->current_area >= 0)
    area = &lib->areas[lib->current_area];
  for (i = 0; !area && i < lib->area_count; i++)
    if (!strcmp(lib->areas[i].id, id))
      area = &lib->areas[i];
  if (!area) {
    if (!(grown = realloc(lib->areas, (lib->area_count + 1) * sizeof *grown)))
      return AllocationFailed;
    lib->areas = grown;
    area = &lib->areas[lib->area_count++];
    if (!(area->id = strdup(id)))
      return lib->area_count--, AllocationFailed;
  }
  area->user_w = user_w;
  area->user_h = user_h;
  area->virtual_w = virtual_w;
  area->virtual_h = virtual_h;
  area->virtual_x = virtual_x;
  area->virtual_y = virtual_y;
  lib->current_area = (int)(area - lib->areas);
  log_message(lib, LogDebug, "display area '%s': %g x %g user units, %g x %g virtual units at %g, %g",
              area->id, user_w, user_h, virtual_w, virtual_h, virtual_x, virtual_y);
  return Ok;
}

int il_set_origin_offset(Lib *lib, float x, float y) {
  lib->offset_x = x;
  lib->offset_y = y;
  return Ok;
}

int il_set_display_density(Lib *lib, float x_units_per_mm, float y_units_per_mm) {
  if (x_units_per_mm <= 0 || y_units_per_mm <= 0)
    return ErrorInvalidParamValue;
  lib->density_x = x_units_per_mm;
  lib->density_y = y_units_per_mm;
  log_message(lib, LogDebug, "display density: %g x %g units per mm", x_units_per_mm, y_units_per_mm);
  return Ok;
}

/* Interactors: calls change the pending list, which replaces the committed one at Commit. */

static bool copy_list(InteractorList *to, const InteractorList *from) {
  if (to->capacity < from->count) {
    Interactor *items = realloc(to->items, from->count * sizeof *items);
    if (!items)
      return false;
    to->items = items;
    to->capacity = from->count;
  }
  if (from->count)
    memcpy(to->items, from->items, from->count * sizeof *to->items);
  to->count = from->count;
  return true;
}

static Interactor *find_interactor(InteractorList *list, uint64_t id) {
  int i;
  for (i = 0; i < list->count; i++)
    if (list->items[i].id == id)
      return &list->items[i];
  return NULL;
}

static Distribution *find_distribution(Lib *lib, uint64_t id) {
  int i;
  for (i = 0; i < lib->distribution_count; i++)
    if (lib->distributions[i].id == id)
      return &lib->distributions[i];
  return NULL;
}

int il_begin_interactor_updates(Lib *lib) {
  if (lib->in_transaction)
    return WarningAlreadyInTransaction;
  if (!copy_list(&lib->pending, &lib->committed))
    return AllocationFailed;
  lib->in_transaction = true;
  return Ok;
}

int il_commit_interactor_updates(Lib *lib) {
  if (!lib->in_transaction)
    return WarningNotInTransaction;
  if (!copy_list(&lib->committed, &lib->pending))
    return AllocationFailed;
  lib->in_transaction = false;
  return Ok;
}

int il_add_or_update_interactor(Lib *lib, uint64_t id, Rectangle bounds, float z) {
  Interactor *it;
  InteractorList *list = &lib->pending;
  if (!lib->in_transaction)
    return ErrorNotInTransaction;
  if (!(it = find_interactor(list, id))) {
    if (list->count == list->capacity) {
      int capacity = list->capacity ? list->capacity * 2 : 8;
      Interactor *items = realloc(list->items, capacity * sizeof *items);
      if (!items)
        return AllocationFailed;
      list->items = items;
      list->capacity = capacity;
    }
    it = &list->items[list->count++];
    memset(it, 0, sizeof *it);
    it->id = id;
    it->order = lib->next_order++;
  }
  it->bounds = bounds;
  it->z = z;
  return Ok;
}

/* The pending interactor a call names, with its result code when there is none. */
static Interactor *pending_interactor(Lib *lib, uint64_t id, int unknown, int *result) {
  Interactor *it = NULL;
  if (!lib->in_transaction)
    *result = ErrorNotInTransaction;
  else if (!(it = find_interactor(&lib->pending, id)))
    *result = unknown;
  else
    *result = Ok;
  return it;
}

int il_update_interactor_bounds(Lib *lib, uint64_t id, Rectangle bounds) {
  int result;
  Interactor *it = pending_interactor(lib, id, WarningUnknownInteractorId, &result);
  if (it)
    it->bounds = bounds;
  return result;
}

int il_update_interactor_z(Lib *lib, uint64_t id, float z) {
  int result;
  Interactor *it = pending_interactor(lib, id, WarningUnknownInteractorId, &result);
  if (it)
    it->z = z;
  return result;
}

int il_remove_interactor(Lib *lib, uint64_t id) {
  int result;
  Interactor *it = pending_interactor(lib, id, ErrorUnknownInteractorId, &result);
  if (it)
    *it = lib->pending.items[--lib->pending.count];
  return result;
}

int il_clear_interactors(Lib *lib) {
  if (!lib->in_transaction)
    return ErrorNotInTransaction;
  lib->pending.count = 0;
  return Ok;
}

int il_update_interactor_weight_distribution_types(Lib *lib, uint64_t id, uint64_t types) {
  int result;
  Interactor *it = pending_interactor(lib, id, ErrorUnknownInteractorId, &result);
  if (it)
    it->types = types;
  return result;
}

int il_add_or_update_binding(Lib *lib, uint64_t id, uint64_t distribution) {
  int result;
  Interactor *it = pending_interactor(lib, id, ErrorUnknownInteractorId, &result);
  if (!it)
    return result;
  if (!find_distribution(lib, distribution))
    return ErrorUnknownWeightDistributionId;
  it->bound = true;
  it->distribution = distribution;
  return Ok;
}

int il_remove_binding(Lib *lib, uint64_t id, uint64_t distribution) {
  int result;
  Interactor *it = pending_interactor(lib, id, ErrorUnknownInteractorId, &result);
  if (it && it->bound && it->distribution == distribution)
    it->bound = false;
  return result;
}

/* Custom weight distributions: no transaction needed. */

int il_add_or_update_custom_weight_distribution(Lib *lib, uint64_t id, bool is_weight_distribution,
                                                bool is_stencil_map, int columns, int rows,
                                                const unsigned char *bitmap) {
  Distribution *d;
  unsigned char *copy;
  if (columns < 1 || rows < 1)
    return ErrorInvalidParamValue;
  if (!(copy = malloc((size_t)columns * rows)))
    return AllocationFailed;
  memcpy(copy, bitmap, (size_t)columns * rows);
  if (!(d = find_distribution(lib, id))) {
    Distribution *grown = realloc(lib->distributions, (lib->distribution_count + 1) * sizeof *grown);
    if (!grown)
      return free(copy), AllocationFailed;
    lib->distributions = grown;
    d = &lib->distributions[lib->distribution_count++];
    d->id = id;
    d->bitmap = NULL;
  }
  free(d->bitmap);
  d->bitmap = copy;
  d->is_weight_distribution = is_weight_distribution;
  d->is_stencil_map = is_stencil_map;
  d->columns = columns;
  d->rows = rows;
  return Ok;
}

int il_remove_custom_weight_distribution(Lib *lib, uint64_t id) {
  int i;
  Distribution *d = find_distribution(lib, id);
  if (!d)
    return WarningUnknownWeightDistributionId;
  for (i = 0; i < lib->committed.count; i++)
    if (lib->committed.items[i].bound && lib->committed.items[i].distribution == id)
      return ErrorCustomWeightDistributionInUse;
  free(d->bitmap);
  *d = lib->distributions[--lib->distribution_count];
  return Ok;
}

/* Subscriptions */

int il_subscribe(Lib *lib, int slot, void (*callback)(void), void *context) {
  lib->callbacks[slot] = callback;
  lib->contexts[slot] = context;
  return Ok;
}

int il_unsubscribe(Lib *lib, int slot) {
  lib->callbacks[slot] = NULL;
  lib->contexts[slot] = NULL;
  return Ok;
}

int il_get_data_stream_capability(Lib *lib, int stream, int *capability) {
  (void)lib;
  if (stream < 0 || stream >= StreamCount)
    return ErrorStreamTypeNotAvailable;
  *capability = CapabilityUnknown;
  return Ok;
}

/* Updates: there is no eye tracker. */

int il_wait_for_device_connection(Lib *lib) {
  (void)lib;
  return WarningTimeout;
}

int il_wait_for_device_data_available(Lib *lib) {
  (void)lib;
  return WarningNoDeviceAvailable;
}

int il_update_streaming_data_output(Lib *lib) {
  (void)lib;
  return WarningNoDeviceAvailable;
}

int il_update_interaction(Lib *lib) {
  (void)lib;
  return WarningNoDeviceAvailable;
}

int il_update(Lib *lib) {
  (void)lib;
  return WarningNoDeviceAvailable;
}

int il_wait_and_update(Lib *lib, uint64_t connection_interval_ms) {
  (void)lib;
  sleep_ms(connection_interval_ms);
  return WarningNoDeviceAvailable;
}
