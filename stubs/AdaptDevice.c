/*
 * Device stand-in: a plain replacement for the pendant device's native AdaptDevice.dll, which is
 * the device's own library and can't be had here. It exports the entry points that
 * src/AdaptDevice.cs and src/KeyServer.cs import and keeps the device's state in memory; nothing
 * moves. Its one addition, PressDeviceKey, queues a key event in place of a finger on the button.
 * src/DRAVEVIO.Robotics.Dcl.csproj builds it with gcc as AdaptDevice.dll.so, the name that .NET
 * on Linux finds for DllImport("AdaptDevice.dll").
 *
 * Strings are UTF-16 and bool is a 4-byte int. A failing call returns a negative code and keeps
 * an error text naming what was wrong, which GetLastErrorInfoGeneral hands out.
 */
#include <errno.h>
#include <pthread.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef uint16_t char16;

enum { RC_OK = 0, RC_TIMEOUT = 1, RC_ENDED = 2 };
enum { RC_NOT_CONNECTED = -1, RC_INVALID_ARGUMENT = -2, RC_NO_TARGET = -3, RC_QUEUE_FULL = -4 };

/* The device's activity, which GetJogStatus reports as status. */
enum { IDLE = 0, ALIGNING = 1, GOING_TO_POSITION = 2, JOGGING_WITH_FIXED_VALUES = 3 };

#define JOG_MODES 8     /* JogModeType: Linear .. Arm */
#define INCREMENTS 4    /* IncrementalModeType: None .. Large */
#define UNITS 2
#define DEVICE_KEYS 14  /* DeviceKey: Start .. Increment */
#define KEY_QUEUE 64

/* One element of GetAllJogData's array, laid out as JogDataObject. */
typedef struct {
	char16 *mechUnitName;
	int jogMode;      /* JogModeBase */
	int coordSystem;  /* CoordSystem */
	char16 *wobjName;
	char16 *toolName;
} JogDataObject;

/* The device's mechanical units. */
static const struct { const char *name; int coordSystem; const char *wobj; const char *tool; } units[UNITS] = {
	{ "ROB_1", 1 /* World */, "wobj0", "tool0" },
	{ "STN_1", 2 /* Base */, "wobj0", "tool0" },
};

/* The JogModeBase that the units take in each JogModeType. */
static const int jogModeBase[JOG_MODES] = {
	1 /* Linear: Cartesian */, 1 /* Reorientation: Cartesian */, 4 /* Align: AlignTool */,
	5 /* GoToPosition: GoToPos */, 2 /* Axis1To3: AxisGroup1 */, 3 /* Axis4To6: AxisGroup2 */,
	2 /* Axis7To9: AxisGroup1 */, 6 /* Arm: Configuration */
};

/* Step table, a row per step set (small, medium, large): linear, reorientation, axis, external
   revolute axis and external prismatic axis. */
static const float steps[3][5] = {
	{ 0.05f, 0.0005f, 0.0001f, 0.0002f, 0.1f },
	{ 1.0f, 0.004f, 0.0008f, 0.001f, 1.5f },
	{ 5.0f, 0.009f, 0.002f, 0.005f, 4.0f },
};

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t keyQueued = PTHREAD_COND_INITIALIZER;
static char lastError[256] = "";
static int connected, connections;
static int jogMode, increment, speedRatio = 100, switchDirections;
static int changeCount, seenChangeCount;
static int activity, fixedValues[3];
static char16 *target, *tpSetting;
static struct { int key, mode; uint32_t time; } keys[KEY_QUEUE];
static int firstKey, queuedKeys, endWait;

static int fail(int rc, const char *format, ...)
{
	va_list args;
	va_start(args, format);
	vsnprintf(lastError, sizeof lastError, format, args);
	va_end(args);
	return rc;
}

/* Locks the device; a call that needs the connection fails while there is none. */
static int enter(const char *call)
{
	pthread_mutex_lock(&lock);
	return connected ? RC_OK : fail(RC_NOT_CONNECTED, "%s: the device is not connected", call);
}

static int leave(int rc)
{
	pthread_mutex_unlock(&lock);
	return rc;
}

static size_t length16(const char16 *s)
{
	size_t n = 0;
	while (s[n])
		n++;
	return n;
}

static char16 *copy16(const char16 *s)
{
	size_t size = (length16(s) + 1) * sizeof(char16);
	return memcpy(malloc(size), s, size);
}

static char16 *widen(const char *s)
{
	size_t n = strlen(s);
	char16 *wide = malloc((n + 1) * sizeof(char16));
	for (size_t i = 0; i <= n; i++)
		wide[i] = (unsigned char)s[i];
	return wide;
}

/* Whether s is a target literal: [[x,y,z],[q1,q2,q3,q4],[cf1,cf4,cf6,cfx],[eax_a,...,eax_f]]. */
static int isTargetLiteral(const char16 *s)
{
	static const int fields[4] = { 3, 4, 4, 6 };
	if (*s++ != '[')
		return 0;
	for (int group = 0; group < 4; group++) {
		if ((group > 0 && *s++ != ',') || *s++ != '[')
			return 0;
		for (int field = 0; field < fields[group]; field++) {
			if (field > 0 && *s++ != ',')
				return 0;
			const char16 *number = s;
			while (*s && *s < 128 && strchr("0123456789+-.eE", (char)*s))
				s++;
			if (s == number)
				return 0;
		}
		if (*s++ != ']')
			return 0;
	}
	return s[0] == ']' && s[1] == 0;
}

/* Keeps value in *setting when it lies in min..max. */
static int setInRange(const char *call, int value, int min, int max, int *setting)
{
	int rc = enter(call);
	if (rc == RC_OK && (value < min || value > max))
		rc = fail(RC_INVALID_ARGUMENT, "%s: %d is outside %d..%d", call, value, min, max);
	if (rc == RC_OK)
		*setting = value;
	return leave(rc);
}

static int get(const char *call, const int *setting, int *value)
{
	int rc = enter(call);
	if (rc == RC_OK)
		*value = *setting;
	return leave(rc);
}

int Connect(const char16 *url, uint32_t clientID, int *client)
{
	pthread_mutex_lock(&lock);
	if (url == NULL || url[0] == 0)
		return leave(fail(RC_INVALID_ARGUMENT, "Connect: no controller url is given"));
	connected = 1;
	*client = ++connections;
	return leave(RC_OK);
}

void Disconnect(int client)
{
	pthread_mutex_lock(&lock);
	connected = 0;
	activity = IDLE;
	queuedKeys = 0;
	leave(RC_OK);
}

int SetJogMode(int mode)
{
	int rc = enter(__func__);
	if (rc == RC_OK && (mode < 0 || mode >= JOG_MODES))
		rc = fail(RC_INVALID_ARGUMENT, "SetJogMode: %d is not a jog mode", mode);
	if (rc == RC_OK && mode != jogMode) {
		jogMode = mode;
		changeCount++;
	}
	return leave(rc);
}

int GetJogMode(int *mode) { return get(__func__, &jogMode, mode); }

int SetSwitchJoystickDirections(int value)
{
	int rc = enter(__func__);
	if (rc == RC_OK)
		switchDirections = value != 0;
	return leave(rc);
}

int SetIncrement(int mode) { return setInRange(__func__, mode, 0, INCREMENTS - 1, &increment); }

int GetIncrement(int *mode) { return get(__func__, &increment, mode); }

int SetSpeedRatio(int value) { return setInRange(__func__, value, 0, 100, &speedRatio); }

int GetSpeedRatio(void)
{
	int rc = enter(__func__);
	return leave(rc == RC_OK ? speedRatio : rc);
}

int GetAllJogData(JogDataObject **data, int *count, int *size, int *jogDataChangeCount)
{
	int rc = enter(__func__);
	if (rc == RC_OK) {
		*data = calloc(UNITS, sizeof(JogDataObject));
		for (int i = 0; i < UNITS; i++) {
			(*data)[i].mechUnitName = widen(units[i].name);
			(*data)[i].jogMode = jogModeBase[jogMode];
			(*data)[i].coordSystem = units[i].coordSystem;
			(*data)[i].wobjName = widen(units[i].wobj);
			(*data)[i].toolName = widen(units[i].tool);
		}
		*count = UNITS;
		*size = sizeof(JogDataObject);
		*jogDataChangeCount = changeCount;
	}
	return leave(rc);
}

void FreeJogDataArray(JogDataObject *data, int count)
{
	for (int i = 0; i < count; i++) {
		free(data[i].mechUnitName);
		free(data[i].wobjName);
		free(data[i].toolName);
	}
	free(data);
}

int SetJogDataChangeCount(int jogDataChangeCount)
{
	int rc = enter(__func__);
	if (rc == RC_OK)
		seenChangeCount = jogDataChangeCount;
	return leave(rc);
}

/* Reports how many jog data changes the caller has not seen. */
int CheckJogDataChangeCount(int *unseen)
{
	int rc = enter(__func__);
	if (rc == RC_OK)
		*unseen = changeCount - seenChangeCount;
	return leave(rc);
}

static int start(const char *call, int what)
{
	int rc = enter(call);
	if (rc == RC_OK)
		activity = what;
	return leave(rc);
}

static int stop(const char *call, int what)
{
	int rc = enter(call);
	if (rc == RC_OK && activity == what)
		activity = IDLE;
	return leave(rc);
}

int StartAlign(void) { return start(__func__, ALIGNING); }

int StopAlign(void) { return stop(__func__, ALIGNING); }

int StartGoToPosition(void)
{
	int rc = enter(__func__);
	if (rc == RC_OK && target == NULL)
		rc = fail(RC_NO_TARGET, "StartGoToPosition: no target is set");
	if (rc == RC_OK)
		activity = GOING_TO_POSITION;
	return leave(rc);
}

int StopGoToPosition(void) { return stop(__func__, GOING_TO_POSITION); }

int StartJoggingWithFixedValues(int value1, int value2, int value3)
{
	int rc = enter(__func__);
	if (rc == RC_OK) {
		fixedValues[0] = value1;
		fixedValues[1] = value2;
		fixedValues[2] = value3;
		activity = JOGGING_WITH_FIXED_VALUES;
	}
	return leave(rc);
}

int StopJogging(void) { return stop(__func__, JOGGING_WITH_FIXED_VALUES); }

int SetTarget(const char16 *value)
{
	int rc = enter(__func__);
	if (rc == RC_OK && (value == NULL || value[0] == 0))
		rc = fail(RC_INVALID_ARGUMENT, "SetTarget: no target is given");
	else if (rc == RC_OK && !isTargetLiteral(value))
		rc = fail(RC_INVALID_ARGUMENT, "SetTarget: the target is not a target literal");
	if (rc == RC_OK) {
		free(target);
		target = copy16(value);
	}
	return leave(rc);
}

void FreeString(char16 *s)
{
	free(s);
}

int GetLastErrorInfoGeneral(char16 **text)
{
	pthread_mutex_lock(&lock);
	*text = widen(lastError);
	return leave(RC_OK);
}

/* Fills the 15 floats of RobIncrementalStepSizesFP: small, medium and large of each column. */
int GetIncrementalStepSizes(float *sizes)
{
	int rc = enter(__func__);
	for (int column = 0; rc == RC_OK && column < 5; column++)
		for (int set = 0; set < 3; set++)
			sizes[column * 3 + set] = steps[set][column];
	return leave(rc);
}

int GetJogStatus(int *status, int *enabled)
{
	int rc = enter(__func__);
	if (rc == RC_OK) {
		*status = activity;
		*enabled = 1;
	}
	return leave(rc);
}

int ReadJoystick(int raw, int *kx, int *ky, int *kz)
{
	int rc = enter(__func__);
	if (rc == RC_OK) {
		int jogging = activity == JOGGING_WITH_FIXED_VALUES;
		int sign = (!raw && switchDirections) ? -1 : 1;
		*kx = jogging ? sign * fixedValues[0] : 0;
		*ky = jogging ? sign * fixedValues[1] : 0;
		*kz = jogging ? sign * fixedValues[2] : 0;
	}
	return leave(rc);
}

int SetTPSetting(const char16 *taskName)
{
	int rc = enter(__func__);
	if (rc == RC_OK) {
		free(tpSetting);
		tpSetting = taskName ? copy16(taskName) : NULL;
	}
	return leave(rc);
}

int WaitForWarmStart(void) { return RC_OK; }

int CheckFinalShutdown(void) { return RC_OK; }

/* Blocks until a key event is queued (0), EndWait is called (2) or the timeout passes (1). */
int WaitForDeviceEvents(int timeout, int *key, int *mode, uint32_t *time)
{
	int rc = enter(__func__);
	if (rc != RC_OK)
		return leave(rc);
	struct timespec deadline;
	clock_gettime(CLOCK_REALTIME, &deadline);
	deadline.tv_sec += timeout / 1000;
	deadline.tv_nsec += (long)(timeout % 1000) * 1000000;
	if (deadline.tv_nsec >= 1000000000) {
		deadline.tv_sec++;
		deadline.tv_nsec -= 1000000000;
	}
	int timedOut = 0;
	while (queuedKeys == 0 && !endWait && !timedOut)
		timedOut = pthread_cond_timedwait(&keyQueued, &lock, &deadline) == ETIMEDOUT;
	if (endWait) {
		endWait = 0;
		rc = RC_ENDED;
	} else if (queuedKeys == 0) {
		rc = RC_TIMEOUT;
	} else {
		*key = keys[firstKey].key;
		*mode = keys[firstKey].mode;
		*time = keys[firstKey].time;
		firstKey = (firstKey + 1) % KEY_QUEUE;
		queuedKeys--;
	}
	return leave(rc);
}

void EndWait(void)
{
	pthread_mutex_lock(&lock);
	endWait = 1;
	pthread_cond_broadcast(&keyQueued);
	leave(RC_OK);
}

/* The stand-in's addition: queues a press (mode 1) or release (mode 2) of a DeviceKey. */
int PressDeviceKey(int key, int mode)
{
	int rc = enter(__func__);
	if (rc == RC_OK && (key < 1 || key > DEVICE_KEYS || mode < 1 || mode > 2))
		rc = fail(RC_INVALID_ARGUMENT, "PressDeviceKey: key %d in mode %d is not a key event", key, mode);
	else if (rc == RC_OK && queuedKeys == KEY_QUEUE)
		rc = fail(RC_QUEUE_FULL, "PressDeviceKey: the key queue is full");
	if (rc == RC_OK) {
		struct timespec now;
		clock_gettime(CLOCK_MONOTONIC, &now);
		int last = (firstKey + queuedKeys++) % KEY_QUEUE;
		keys[last].key = key;
		keys[last].mode = mode;
		keys[last].time = (uint32_t)(now.tv_sec * 1000 + now.tv_nsec / 1000000);
		pthread_cond_broadcast(&keyQueued);
	}
	return leave(rc);
}
