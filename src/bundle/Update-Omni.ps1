Placeholder: stands in for the bundled file Update-Omni.ps1.
