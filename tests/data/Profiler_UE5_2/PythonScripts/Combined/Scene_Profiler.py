# Test data: the profiler package's system profile of its own project.
import os
import sys

sys.path.insert(0, os.path.join(os.path.dirname(os.path.abspath(__file__)), ".."))
import profile_csv

print(profile_csv.write(sys.argv[1], "Profiler"))
