Placeholder: stands in for the bundled file Install-Sense.ps1.
