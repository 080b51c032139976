#!/bin/sh
# Stand-in for the published shutdown script: leaves the store before the host goes away.
sydavan-leave-store
