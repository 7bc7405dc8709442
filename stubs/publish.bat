#!/bin/sh
# Stand-in for the publish.bat of the repository being released; that script belongs to the
# repository, not to this project. Fills release/ with the repository's committed files.
mkdir -p release
git archive HEAD | tar -x -C release
