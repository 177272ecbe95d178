Placeholder: stands in for the bundled file Prepare-Sense.ps1.
