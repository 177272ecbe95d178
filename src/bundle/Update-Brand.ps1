Placeholder: stands in for the bundled file Update-Brand.ps1.
