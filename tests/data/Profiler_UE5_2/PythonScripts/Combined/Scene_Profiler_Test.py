# Test data: the profiler package's Unreal check.
import sys

print("Unreal check passed for " + sys.argv[1])
