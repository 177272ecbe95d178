Placeholder: stands in for the bundled file Update-Sense.ps1.
