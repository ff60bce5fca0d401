#!/bin/bash
# Prepares the sample session: copies its registry (what the session host writes) to where env.sh points
# Mono (LocalMachine under $HOME/.hdx-session/registry) and into the user's hive (~/.mono/registry/CurrentUser),
# and its performance counters (counters.txt) beside them. Run again to reset the session's state.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
rm -rf "$HOME/.hdx-session/registry"
mkdir -p "$HOME/.hdx-session/registry" "$HOME/.mono/registry/CurrentUser"
cp -r "$here/registry/LocalMachine" "$HOME/.hdx-session/registry/"
cp "$here/counters.txt" "$HOME/.hdx-session/"
cp -r "$here/registry/CurrentUser/." "$HOME/.mono/registry/CurrentUser/"
# The card in the sample reader holds an exchange key for the RSA providers (type 1); Mono keeps key
# containers in ~/.config/.mono/keypairs.
csharp -e 'var card = new System.Security.Cryptography.CspParameters(1, null, @"\\.\Obrotro Smart Card Reader 0\"); card.KeyNumber = 1; new System.Security.Cryptography.RSACryptoServiceProvider(card).PersistKeyInCsp = true;'
