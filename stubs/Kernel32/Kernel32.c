/* Stand-in for the high-resolution counter of Win32's Kernel32.dll, which
   HiPerfTimer calls: QueryPerformanceCounter and QueryPerformanceFrequency on
   the monotonic clock, counting nanoseconds. Built as libKernel32.so, which
   Dalreto.exe.config maps Kernel32.dll to. */
#include <stdint.h>
#include <time.h>

int QueryPerformanceCounter(int64_t *count)
{
	struct timespec now;

	if (clock_gettime(CLOCK_MONOTONIC, &now) != 0)
		return 0;
	*count = (int64_t)now.tv_sec * 1000000000 + now.tv_nsec;
	return 1;
}

int QueryPerformanceFrequency(int64_t *frequency)
{
	*frequency = 1000000000;
	return 1;
}
