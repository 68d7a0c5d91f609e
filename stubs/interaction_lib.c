/*
 * Stand-in for the native interaction library that src/InteractionLibCImports.cs calls.
 * The real library and its eye tracker can't be had here; this one keeps the display areas,
 * interactors, weight distributions and subscriptions it is given, with the result codes of
 * Result in src/Structs.cs. Built by the README command into libinteraction_lib.so.
 *
 * The eye tracker is a plain stand-in: it plays the recorded samples of the text file named by
 * EYE_TRACKER_SAMPLES, one sample a line, `timestamp_us stream fields...`, the fields in the
 * order of that stream's struct in src/Structs.cs, enums as numbers:
 *   gaze validity x y / responsive validity x y (x and y normalized to the display area)
 *   origin leftValidity left_x left_y left_z rightValidity right_x right_y right_z
 *   presence presence
 *   head position_validity position_x position_y position_z
 *        rotation_validity_x rotation_validity_y rotation_validity_z rotation_x rotation_y rotation_z
 * Lines with one timestamp make a frame; each update takes the next one, and after the last the
 * device disconnects.
 *
 * A custom adapter table, given at creation or by SetAdapter, is AdapterFunctions below:
 *   struct { void *context; int (*get_gaze_point)(void *context, GazePointData *point); }
 * with GazePointData { int64_t timestamp_us; int validity; float x, y; } and x, y normalized.
 * While one is set, the gaze point comes from get_gaze_point when it returns non-zero.
 */
#include <inttypes.h>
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
enum { StreamGazePoint, StreamGazeOrigin, StreamPresence, StreamHeadPose, StreamResponsive,
       StreamCount, SlotFocus = StreamCount, SlotCapabilities, SlotCount };
enum { CapabilityUnknown, CapabilityUnavailable, CapabilityAvailable, CapabilityEnabled };
enum { Valid = 1 };
#define OCCLUDER (1u << 14)
#define CONNECTION_TIMEOUT_MS 100

/* Each stream's name in the samples file and its fields after the timestamp: i int, f float. */
static const char *stream_names[StreamCount] = { "gaze", "origin", "presence", "head", "responsive" };
static const char *stream_fields[StreamCount] = { "iff", "ifffifff", "i", "ifffiiifff", "iff" };

typedef struct { int64_t timestamp_us; int validity; float x, y; } GazePointData;
typedef struct {
  int64_t timestamp_us;
  int left_validity;
  float left_x, left_y, left_z;
  int right_validity;
  float right_x, right_y, right_z;
} GazeOriginData;
typedef struct { int64_t timestamp_us; int presence; } PresenceData;
typedef struct {
  int64_t timestamp_us;
  int position_validity;
  float position_x, position_y, position_z;
  int rotation_validity_x, rotation_validity_y, rotation_validity_z;
  float rotation_x, rotation_y, rotation_z;
} HeadPoseData;
typedef struct { int64_t timestamp_us; uint64_t interactor_id; bool has_focus; } GazeFocus;
typedef struct {
  void *context;
  int (*get_gaze_point)(void *context, GazePointData *point);
} AdapterFunctions;
/* One line of the samples file: every stream struct is a timestamp and 4-byte fields. */
typedef struct {
  int stream;
  struct { int64_t timestamp_us; union { int32_t i; float f; } fields[10]; } data;
} Sample;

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
  AdapterFunctions adapter;
  bool has_adapter;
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
  /* The eye tracker: the samples file while connected, and the frame the last wait read. */
  bool connected, has_stream[StreamCount];
  Sample *samples;
  int sample_count, next_sample, frame_start, frame_end;
  bool has_frame, has_gaze;
  GazePointData gaze;
  int64_t frame_time;
  bool focused;
  uint64_t focus_id;
  int reported[StreamCount];
} Lib;

static void log_message(Lib *lib, int level, const char *format, ...) {
  char text[256];
  va_list args;
  if (!lib->logger.callback || level > lib->logger.level)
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

int il_set_adapter(Lib *lib, const AdapterFunctions *adapter) {
  lib->has_adapter = adapter != NULL;
  if (adapter)
    lib->adapter = *adapter;
  return Ok;
}

int il_create(Lib **out, int field_of_use, const Logger *logger, const AdapterFunctions *adapter) {
  Lib *lib;
  *out = NULL;
  if (field_of_use != FieldInteractive && field_of_use != FieldAnalytical)
    return ErrorInvalidParamValue;
  if (!(lib = calloc(1, sizeof *lib)))
    return AllocationFailed;
  if (logger)
    lib->logger = *logger;
  il_set_adapter(lib, adapter);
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
  free(lib->samples);
  free(lib);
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

/* Room for count interactors, doubling the capacity as it grows. */
static bool reserve(InteractorList *list, int count) {
  Interactor *items;
  int capacity = list->capacity * 2 > count ? list->capacity * 2 : count;
  if (count <= list->capacity)
    return true;
  if (!(items = realloc(list->items, capacity * sizeof *items)))
    return false;
  list->items = items;
  list->capacity = capacity;
  return true;
}

static bool copy_list(InteractorList *to, const InteractorList *from) {
  if (!reserve(to, from->count))
    return false;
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
    if (!reserve(list, list->count + 1))
      return AllocationFailed;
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

/* The eye tracker stand-in */

static bool parse_sample(const char *text, Sample *sample) {
  char name[16], *end;
  const char *fields;
  int length, stream, k;
  if (sscanf(text, "%" SCNd64 " %15s%n", &sample->data.timestamp_us, name, &length) != 2)
    return false;
  for (stream = 0; stream < StreamCount && strcmp(name, stream_names[stream]); stream++)
    ;
  if (stream == StreamCount)
    return false;
  text += length;
  for (fields = stream_fields[stream], k = 0; fields[k]; k++, text = end) {
    double value = strtod(text, &end);
    if (end == text)
      return false;
    if (fields[k] == 'i')
      sample->data.fields[k].i = (int32_t)value;
    else
      sample->data.fields[k].f = (float)value;
  }
  sample->stream = stream;
  return true;
}

static bool connect_device(Lib *lib) {
  const char *path = getenv("EYE_TRACKER_SAMPLES");
  char text[512];
  Sample sample;
  FILE *file;
  if (lib->connected)
    return true;
  if (!path || !(file = fopen(path, "r")))
    return false;
  lib->sample_count = 0;
  while (fgets(text, sizeof text, file)) {
    Sample *grown;
    if (!parse_sample(text, &sample))
      continue;
    if (!(grown = realloc(lib->samples, (lib->sample_count + 1) * sizeof *grown)))
      break;
    lib->samples = grown;
    lib->samples[lib->sample_count++] = sample;
    lib->has_stream[sample.stream] = true;
  }
  fclose(file);
  lib->connected = true;
  lib->next_sample = 0;
  log_message(lib, LogInfo, "eye tracker connected: %s", path);
  return true;
}

static void disconnect_device(Lib *lib) {
  lib->connected = false;
  lib->sample_count = 0;
  memset(lib->has_stream, 0, sizeof lib->has_stream);
  log_message(lib, LogInfo, "eye tracker disconnected");
}

static int capability(Lib *lib, int stream) {
  if (!lib->connected)
    return CapabilityUnknown;
  if (!lib->has_stream[stream])
    return CapabilityUnavailable;
  return lib->callbacks[stream] ? CapabilityEnabled : CapabilityAvailable;
}

/* Every update call ends here: tell the subscriber when a capability differs from the last report. */
static int finish(Lib *lib, int result) {
  int stream, current[StreamCount];
  void (*changed)(void *) = (void (*)(void *))lib->callbacks[SlotCapabilities];
  for (stream = 0; stream < StreamCount; stream++)
    current[stream] = capability(lib, stream);
  if (changed && memcmp(current, lib->reported, sizeof current)) {
    memcpy(lib->reported, current, sizeof current);
    changed(lib->contexts[SlotCapabilities]);
  }
  return result;
}

int il_get_data_stream_capability(Lib *lib, int stream, int *capability_out) {
  if (stream < 0 || stream >= StreamCount)
    return ErrorStreamTypeNotAvailable;
  *capability_out = capability(lib, stream);
  return Ok;
}

/* A normalized point into the current display area's units; false without a display area. */
static bool transform(Lib *lib, GazePointData *point) {
  DisplayArea *area;
  if (lib->current_area < 0)
    return false;
  area = &lib->areas[lib->current_area];
  point->x = area->virtual_x + point->x * (area->virtual_w ? area->virtual_w : area->user_w) - lib->offset_x;
  point->y = area->virtual_y + point->y * (area->virtual_h ? area->virtual_h : area->user_h) - lib->offset_y;
  return true;
}

/* Hands one sample to its stream's subscriber; data starts as the stream's struct does. */
static void deliver(Lib *lib, int stream, const void *data) {
  void (*callback)(void) = lib->callbacks[stream];
  void *context = lib->contexts[stream];
  GazePointData point;
  GazeOriginData origin;
  PresenceData presence;
  HeadPoseData head;
  if (!callback)
    return;
  switch (stream) {
  case StreamGazePoint:
  case StreamResponsive:
    memcpy(&point, data, sizeof point);
    ((void (*)(GazePointData, void *))callback)(point, context);
    break;
  case StreamGazeOrigin:
    memcpy(&origin, data, sizeof origin);
    ((void (*)(GazeOriginData, void *))callback)(origin, context);
    break;
  case StreamPresence:
    memcpy(&presence, data, sizeof presence);
    ((void (*)(PresenceData, void *))callback)(presence, context);
    break;
  case StreamHeadPose:
    memcpy(&head, data, sizeof head);
    ((void (*)(HeadPoseData, void *))callback)(head, context);
    break;
  }
}

int il_wait_for_device_connection(Lib *lib) {
  if (!connect_device(lib)) {
    sleep_ms(CONNECTION_TIMEOUT_MS);
    if (!connect_device(lib))
      return finish(lib, WarningTimeout);
  }
  return finish(lib, Ok);
}

int il_wait_for_device_data_available(Lib *lib) {
  GazePointData point;
  lib->has_frame = lib->has_gaze = false;
  lib->frame_start = lib->frame_end = lib->next_sample;
  if (lib->connected && lib->next_sample == lib->sample_count)
    disconnect_device(lib);
  if (lib->connected) {
    lib->has_frame = true;
    lib->frame_time = lib->samples[lib->next_sample].data.timestamp_us;
    for (; lib->frame_end < lib->sample_count &&
           lib->samples[lib->frame_end].data.timestamp_us == lib->frame_time; lib->frame_end++)
      if (lib->samples[lib->frame_end].stream == StreamGazePoint && !lib->has_adapter) {
        memcpy(&lib->gaze, &lib->samples[lib->frame_end].data, sizeof lib->gaze);
        lib->has_gaze = true;
      }
    lib->next_sample = lib->frame_end;
  }
  if (lib->has_adapter && lib->adapter.get_gaze_point(lib->adapter.context, &point)) {
    lib->gaze = point;
    lib->has_gaze = true;
    if (!lib->has_frame)
      lib->frame_time = point.timestamp_us;
    lib->has_frame = true;
  }
  return finish(lib, lib->has_frame ? Ok : WarningNoDeviceAvailable);
}

int il_update_streaming_data_output(Lib *lib) {
  GazePointData point = lib->gaze;
  int i;
  if (!lib->has_frame)
    return finish(lib, WarningNoDeviceAvailable);
  if (lib->has_gaze && transform(lib, &point))
    deliver(lib, StreamGazePoint, &point);
  for (i = lib->frame_start; i < lib->frame_end; i++) {
    Sample *sample = &lib->samples[i];
    if (sample->stream == StreamResponsive) {
      memcpy(&point, &sample->data, sizeof point);
      if (transform(lib, &point))
        deliver(lib, StreamResponsive, &point);
    } else if (sample->stream != StreamGazePoint) /* that one is sent above */
      deliver(lib, sample->stream, &sample->data);
  }
  return finish(lib, lib->current_area < 0 ? WarningInsufficientInformationForCoordinateTransform : Ok);
}

/* Interactors from highest z down, on equal z the one added last first. */
static int by_z_then_newest(const void *a, const void *b) {
  const Interactor *x = *(Interactor *const *)a, *y = *(Interactor *const *)b;
  if (x->z != y->z)
    return x->z > y->z ? -1 : 1;
  return x->order > y->order ? -1 : x->order < y->order;
}

/* The committed interactor that a valid point in display area units gives the focus to. */
static bool find_focus(Lib *lib, const GazePointData *point, uint64_t *id) {
  Interactor **sorted;
  bool found = false;
  int i, count = lib->committed.count;
  if (point->validity != Valid || !count || !(sorted = malloc(count * sizeof *sorted)))
    return false;
  for (i = 0; i < count; i++)
    sorted[i] = &lib->committed.items[i];
  qsort(sorted, count, sizeof *sorted, by_z_then_newest);
  for (i = 0; i < count; i++) {
    const Rectangle *r = &sorted[i]->bounds;
    Distribution *d = sorted[i]->bound ? find_distribution(lib, sorted[i]->distribution) : NULL;
    if (point->x < r->x || point->y < r->y || point->x >= r->x + r->w || point->y >= r->y + r->h)
      continue;
    if (sorted[i]->types & OCCLUDER)
      break;
    if (d && d->is_stencil_map) {
      int column = (int)((point->x - r->x) / r->w * d->columns);
      int row = (int)((point->y - r->y) / r->h * d->rows);
      column = column < d->columns ? column : d->columns - 1;
      row = row < d->rows ? row : d->rows - 1;
      if (!d->bitmap[row * d->columns + column])
        continue;
    }
    *id = sorted[i]->id;
    found = true;
    break;
  }
  free(sorted);
  return found;
}

static void send_focus(Lib *lib, int64_t time, uint64_t id, bool has_focus) {
  GazeFocus focus = { time, id, has_focus };
  if (lib->callbacks[SlotFocus])
    ((void (*)(GazeFocus, void *))lib->callbacks[SlotFocus])(focus, lib->contexts[SlotFocus]);
}

int il_update_interaction(Lib *lib) {
  GazePointData point = lib->gaze;
  uint64_t id = lib->focus_id;
  bool focused;
  int64_t time = lib->has_gaze ? point.timestamp_us : lib->frame_time;
  if (!lib->has_frame)
    return finish(lib, WarningNoDeviceAvailable);
  if (!transform(lib, &point))
    return finish(lib, WarningInsufficientInformationForCoordinateTransform);
  if (lib->has_gaze)
    focused = find_focus(lib, &point, &id);
  else
    focused = lib->focused && find_interactor(&lib->committed, id);
  if (focused != lib->focused || id != lib->focus_id) {
    if (lib->focused)
      send_focus(lib, time, lib->focus_id, false);
    lib->focused = focused;
    lib->focus_id = id;
    if (focused)
      send_focus(lib, time, id, true);
  }
  return finish(lib, Ok);
}

/* WaitForDeviceDataAvailable, UpdateStreamingDataOutput, UpdateInteraction: the first result not Ok. */
static int update_steps(Lib *lib) {
  int result = il_wait_for_device_data_available(lib);
  int output = il_update_streaming_data_output(lib);
  int interaction = il_update_interaction(lib);
  return result != Ok ? result : output != Ok ? output : interaction;
}

int il_update(Lib *lib) {
  connect_device(lib);
  return update_steps(lib);
}

int il_wait_and_update(Lib *lib, uint64_t connection_interval_ms) {
  if (!connect_device(lib) && !lib->has_adapter) {
    sleep_ms(connection_interval_ms);
    return finish(lib, WarningNoDeviceAvailable);
  }
  return update_steps(lib);
}
